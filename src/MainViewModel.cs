/*
 * Holds the window's whole state and runs its work. StartAsync loads the server's page data and
 * the client update at the same time. The update path loads the feed manifest, lets SelfUpdater
 * replace the launcher if needed, and then runs ClientUpdater; its reports come back through a
 * Progress<UpdateProgress> into ShowProgress. The _working flag keeps update checks, PlayAsync and
 * ChangeInstallDir from overlapping. Every network call takes the _closing token, and Shutdown
 * cancels it. Each property setter goes through Set or Raise, so bound XAML controls are notified
 * of every change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ZalteTro.Core;

namespace ZalteTro;

/// <summary>
/// Whole state of the window.
///
/// It drives the update, writes the settings and opens links, so the XAML can stay a plain
/// picture of it: a `Binding`, a `Visibility` trigger or a command.
/// </summary>
internal sealed class MainViewModel : INotifyPropertyChanged
{
    // Numbers are shown in Polish format.
    private static readonly CultureInfo Polish = new("pl-PL");

    /// <summary>
    /// Shared with the rest of the launcher; InstallDir and CloseOnPlay write straight into it and
    /// save it on every assignment.
    /// </summary>
    private readonly LauncherSettings _settings;
    /// <summary>
    /// Cancelled only by Shutdown. The catch filters test IsCancellationRequested, so work that
    /// stops because the window is closing shows no error text.
    /// </summary>
    private readonly CancellationTokenSource _closing = new();
    /// <summary>
    /// A Progress&lt;T&gt; posts each report to the SynchronizationContext captured when it is
    /// constructed, so ShowProgress runs there and not on the thread that reports.
    /// </summary>
    private readonly Progress<UpdateProgress> _progress;

    /// <summary>
    /// Null until the first manifest loads. A later failed check leaves the previous manifest in
    /// place, and ClientPath and UpdateClientInfo keep reading it.
    /// </summary>
    private FeedManifest _manifest;
    /// <summary>
    /// MinValue makes the ten-minute test in PlayAsync true until a manifest has loaded once. It is
    /// set as soon as the manifest arrives, even if the update after it fails.
    /// </summary>
    private DateTime _lastCheck = DateTime.MinValue;
    /// <summary>
    /// Set for the whole of CheckAndUpdateAsync and cleared in its finally block. While it is set,
    /// PlayAsync, ChangeInstallDir and a second check return at once.
    /// </summary>
    private bool _working;

    public event PropertyChangedEventHandler PropertyChanged;

    public MainViewModel(string baseUrl, LauncherSettings settings)
    {
        BaseUrl = NormalizeBaseUrl(baseUrl);
        _settings = settings;
        _progress = new Progress<UpdateProgress>(ShowProgress);
    }

    public string BaseUrl { get; }

    /// <summary>
    /// Links on the server’s page are built by adding file names; that works only when the address
    /// ends with a slash. `.../launcher` + `version.json` is not a valid address.
    /// </summary>
    public static string NormalizeBaseUrl(string url)
    {
        url = (url ?? "").Trim();
        return url.Length == 0 ? "" : url.EndsWith("/", StringComparison.Ordinal) ? url : url + "/";
    }

    public string Page
    {
        get => _page;
        // The Is* flags, title and glyph have no backing fields of their own, so they are raised
        // here, and only when Set reports a real change. A new page needs its flag added to this
        // list.
        set { if (Set(ref _page, value)) foreach (var each in new[] { nameof(IsHome), nameof(IsUpdates), nameof(IsAccount), nameof(IsSettings), nameof(IsHelp), nameof(IsAbout), nameof(PageTitle), nameof(PageGlyph), nameof(PageUsesSwords) }) Raise(each); }
    }

    public bool IsHome => Page == "home";
    public bool IsUpdates => Page == "updates";
    public bool IsAccount => Page == "account";
    public bool IsSettings => Page == "settings";
    public bool IsHelp => Page == "help";
    public bool IsAbout => Page == "about";

    /// <summary>
    /// Any page not listed, including "home", gets the home title.
    /// </summary>
    public string PageTitle => Page switch
    {
        "updates" => "AKTUALIZACJE",
        "account" => "KONTO",
        "settings" => "USTAWIENIA",
        "help" => "POMOC / SUPPORT",
        "about" => "O SERWERZE",
        _ => "PATCH NOTES",
    };

    public bool PageUsesSwords => Page is "home" or "updates";
    public string PageGlyph => Page switch
    {
        "account" => "\uF007",
        "settings" => "\uF013",
        "help" => "\uF590",
        "about" => "\uF05A",
        _ => "\uF70E",
    };
    public string VersionText => $"v{AppInfo.Version}";

    public string StatusKind { get => _statusKind; set => Set(ref _statusKind, value); }
    public string StatusText { get => _statusText; set => Set(ref _statusText, value); }
    public string PlayersText { get => _playersText; set => Set(ref _playersText, value); }
    public string SaveText { get => _saveText; set => Set(ref _saveText, value); }
    public string ExpText { get => _expText; set => Set(ref _expText, value); }
    public string FragsText { get => _fragsText; set => Set(ref _fragsText, value); }

    /// <summary>
    /// HasNews is derived from LatestNews, so it is raised by hand after every assignment, even an
    /// unchanged one.
    /// </summary>
    public NewsItem LatestNews { get => _latestNews; set { Set(ref _latestNews, value); Raise(nameof(HasNews)); } }
    public List<NewsItem> AllNews { get => _allNews; set => Set(ref _allNews, value); }
    public List<InfoRow> About { get => _about; set => Set(ref _about, value); }
    public bool HasNews => LatestNews is not null;
    public string NewsPlaceholder { get => _newsPlaceholder; set => Set(ref _newsPlaceholder, value); }

    public string Stage { get => _stage; set => Set(ref _stage, value); }
    public double Fraction { get => _fraction; set => Set(ref _fraction, value); }
    public bool Indeterminate { get => _indeterminate; set => Set(ref _indeterminate, value); }
    public string BytesText { get => _bytesText; set => Set(ref _bytesText, value); }
    public string SpeedText { get => _speedText; set => Set(ref _speedText, value); }
    public string EtaText { get => _etaText; set => Set(ref _etaText, value); }
    public bool ShowTransfer { get => _showTransfer; set => Set(ref _showTransfer, value); }

    public bool IsBusy { get => _isBusy; set => Set(ref _isBusy, value); }
    public bool IsError { get => _isError; set => Set(ref _isError, value); }
    public bool CanPlay { get => _canPlay; set => Set(ref _canPlay, value); }

    public string InstallDir
    {
        get => _settings.InstallDir;
        // Saves and raises on every assignment, even when the value has not changed.
        set { _settings.InstallDir = value; _settings.Save(); Raise(nameof(InstallDir)); }
    }

    public bool CloseOnPlay
    {
        get => _settings.CloseOnPlay;
        set { _settings.CloseOnPlay = value; _settings.Save(); Raise(nameof(CloseOnPlay)); }
    }

    public string ClientInfo { get => _clientInfo; set => Set(ref _clientInfo, value); }

    public event Action MinimizeRequested;
    /// <summary>
    /// These starting values show a loading state until the first API and update results replace
    /// them.
    /// </summary>
    private string _page = "home";
    private string _statusKind = "loading";
    private string _statusText = "ŁĄCZENIE...";
    private string _playersText = "";
    private string _saveText = "Save: -";
    private string _expText = "EXP Rate: -";
    private string _fragsText = "Frag System: -";
    private NewsItem _latestNews;
    private List<NewsItem> _allNews = [];
    private List<InfoRow> _about = [];
    private string _newsPlaceholder = "Wczytywanie aktualności...";
    /// <summary>
    /// Replaced as a whole by ApplyApi. Until then it is empty, so OpenLink uses its fallback
    /// addresses.
    /// </summary>
    private Dictionary<string, string> _links = [];
    private string _stage = "Uruchamianie...";
    private double _fraction;
    private bool _indeterminate = true;
    private string _bytesText = "";
    private string _speedText = "";
    private string _etaText = "";
    private bool _showTransfer;
    /// <summary>
    /// Starts as true because StartAsync runs an update check straight away.
    /// </summary>
    private bool _isBusy = true;
    private bool _isError;
    private bool _canPlay;
    private string _clientInfo = "";

    /// <summary>
    /// Worked out again on every read, so it follows InstallDir changes. It uses a built-in file
    /// name until a manifest names the client file.
    /// </summary>
    private string ClientPath => Path.Combine(_settings.InstallDir, _manifest?.ClientFile ?? "RenviraOTS.exe");

    /// <summary>
    /// A start-up goes in parallel: the page must not wait for update servers when they are unavailable.
    /// </summary>
    public async Task StartAsync()
    {
        // Runs before any new check, so leftovers from an earlier self-update are dealt with
        // first.
        SelfUpdater.CleanupOld();

        // Not awaited yet: the API request runs while the update check goes on. It is awaited
        // after the check, so StartAsync ends only when both are done.
        var api = LoadApiAsync();
        await CheckAndUpdateAsync(forceVerify: false);
        await api;
    }

    public void Shutdown() => _closing.Cancel();

    /// <summary>
    /// If the server API is unavailable, the rest still works — it is only a page.
    /// </summary>
    private async Task LoadApiAsync()
    {
        // An empty address comes from NormalizeBaseUrl when no usable URL was given.
        if (BaseUrl.Length == 0)
        {
            ApplyNoServer("Launcher nie ma adresu serwera.");
            return;
        }

        try
        {
            ApplyApi(await ApiClient.LoadAsync(BaseUrl, _closing.Token));
        }
        catch (Exception error) when (!_closing.IsCancellationRequested)
        {
            Log.Error("api", error);
            ApplyNoServer("Nie udało się pobrać aktualności. Sprawdź połączenie z internetem.");
        }
    }

    // ---------------------------------------------------------------- page

    private void ApplyNoServer(string message)
    {
        // Save, EXP and frag texts keep whatever values they had before.
        StatusKind = "unknown"; StatusText = "BRAK DANYCH"; PlayersText = "";
        NewsPlaceholder = message;
    }

    public void ApplyApi(ServerApiData data)
    {
        var status = data.Status;
        // Three states: true gives "online", false gives "offline", and null gives "unknown" with
        // the same no-data text as ApplyNoServer.
        StatusKind = status.Online is true ? "online" : status.Online is false ? "offline" : "unknown";
        StatusText = status.Online is true ? "ONLINE" : status.Online is false ? "OFFLINE" : "BRAK DANYCH";
        // The player count shows only when the server is online, in Polish format, so 1234 becomes
        // "1 234".
        PlayersText = status.Online is true ? "Graczy: " + status.Players.ToString(Polish) : "";
        SaveText = "Save: " + Fallback(status.Save);
        ExpText  = "EXP Rate: " + Fallback(status.Exp);
        FragsText = "Frag System:  " + Fallback(status.Frags);

        AllNews = data.News;
        // The API's order decides which post is latest: the first post in the list is shown on the
        // home page.
        LatestNews = data.News.FirstOrDefault();
        // An empty list shows the no-news text; otherwise the placeholder is cleared so it hides.
        NewsPlaceholder = LatestNews is null ? "Brak aktualności." : "";
        About = data.About;
        _links = data.Links;
    }

    private static string Fallback(string value) => string.IsNullOrWhiteSpace(value) ? "-" : value;

    // ------------------------------------------------------------- update

    /// <param name="forceVerify">verifies all client files again, as a repair does</param>
    public async Task CheckAndUpdateAsync(bool forceVerify)
    {
        // A call made while a check is running returns at once; it neither waits for that check
        // nor queues another.
        if (_working) return;
        _working = true;
        // CanPlay is false for the whole check, so the client cannot start while its files may be
        // changing.
        IsBusy = true; IsError = false; CanPlay = false;

        try
        {
            if (BaseUrl.Length == 0)
                throw new InvalidOperationException("Launcher nie ma adresu serwera aktualizacji.");

            ShowStage("Sprawdzanie aktualizacji...");
            var manifest = await FeedManifest.LoadAsync(BaseUrl, _closing.Token);
            _manifest = manifest;
            _lastCheck = DateTime.UtcNow;

            // The launcher is updated before the client; if it was replaced, this instance closes.
            if (await SelfUpdater.TryApplyAsync(BaseUrl, manifest, _progress, _closing.Token))
            {
                System.Windows.Application.Current.Shutdown();
                return;
            }

            var updater = new ClientUpdater(BaseUrl, _settings, _progress);
            var result = await updater.UpdateAsync(manifest, forceVerify, _closing.Token);
            // The wording depends on whether ClientUpdater actually changed files.
            ShowReady(result == UpdateResult.Updated ? "Klient zaktualizowany - gotowy do gry" : "Klient jest aktualny - gotowy do gry");
            CanPlay = true;
        }
        catch (OperationCanceledException) when (_closing.IsCancellationRequested)
        {
            // We are closing - we are leaving in silence.
        }
        catch (ClientInUseException error)
        {
            ShowError(error.Message);
            CanPlay = File.Exists(ClientPath);
        }
        catch (Exception error)
        {
            Log.Error("update", error);
            // When an installed client exists, a failed check still allows playing the current
            // version. Otherwise the download error is shown through Friendly.
            if (File.Exists(ClientPath))
            {
                ShowError("Nie udało się sprawdzić aktualizacji - możesz grać na obecnej wersji.");
                CanPlay = true;
            }
            else
            {
                ShowError($"Nie udało się pobrać gry: {Friendly(error)}");
            }
        }
        finally
        {
            _working = false;
            IsBusy = false;
            // Runs after every outcome, so the version line matches the manifest and the folder as
            // they are now.
            UpdateClientInfo();
        }
    }

    public async Task PlayAsync()
    {
        // Ignored during a check, so pressing Enter over and over cannot start a second update.
        if (_working) return;

        // A recent check is enough; otherwise we check again first.
        if (!CanPlay || DateTime.UtcNow - _lastCheck > TimeSpan.FromMinutes(10))
        {
            await CheckAndUpdateAsync(forceVerify: false);
            if (!CanPlay) return;
        }

        var path = ClientPath;
        // The file is checked again because it can vanish after CanPlay was set.
        if (!File.Exists(path))
        {
            ShowError("Nie znaleziono gry - wybierz Ustawienia > Sprawdź i napraw pliki gry.");
            return;
        }

        try
        {
            // The client is started directly, not through the shell, with the install folder as
            // its working directory.
            Process.Start(new ProcessStartInfo(path) { WorkingDirectory = _settings.InstallDir, UseShellExecute = false });
            Log.Write("client started");
            ShowReady("Gra uruchomiona - miłej zabawy!");

            // When CloseOnPlay is off, MinimizeRequested asks the window, which subscribes in
            // MainWindow, to minimize.
            if (CloseOnPlay) System.Windows.Application.Current.Shutdown();
            else MinimizeRequested?.Invoke();
        }
        catch (Exception error)
        {
            Log.Error("start client", error);
            ShowError($"Nie udało się uruchomić gry: {error.Message}");
        }
    }

    /// <summary>
    /// The same path as a normal check, but every client file is verified again.
    /// </summary>
    public Task RepairAsync() => CheckAndUpdateAsync(forceVerify: true);

    // -------------------------------------------------------- settings

    /// <summary>
    /// Changes the install folder. An installed client is moved along so it need not be downloaded
    /// again; then the update check runs for the new folder.
    /// </summary>
    public void ChangeInstallDir(string folder)
    {
        if (string.IsNullOrWhiteSpace(folder) || _working) return;
        // A "RenviraOTS" subfolder is always added, so picking a parent folder never mixes the
        // client with other files.
        var directory = Path.Combine(folder, "RenviraOTS");

        try
        {
            Directory.CreateDirectory(directory);
            // Read before InstallDir changes, so it still points into the old folder.
            var source = ClientPath;
            var target = Path.Combine(directory, Path.GetFileName(source));
            // Only the client executable moves, and only if the target has no copy and the client
            // is not running. Other files stay in the old folder.
            if (File.Exists(source) && !File.Exists(target) && !ClientUpdater.IsRunning(source))
                File.Move(source, target);
        }
        catch (Exception error)
        {
            // A failed move is only logged; the folder still switches and the check that follows
            // handles the new folder.
            Log.Error("move client", error);
        }

        InstallDir = directory;
        // Not awaited; CheckAndUpdateAsync catches its own errors and reports them in the status
        // line.
        _ = CheckAndUpdateAsync(forceVerify: false);
    }

    // ---------------------------------------------------------- browser

    public void OpenLink(string key)
    {
        // Without a link from the API, the website and support fall back to the server's root address.
        if (!_links.TryGetValue(key, out var url))
        {
            var root = BaseUrl.EndsWith("launcher/", StringComparison.Ordinal) ? BaseUrl.Substring(0, BaseUrl.Length - "launcher/".Length) : BaseUrl;
            // Keys other than website and support have no fallback and end up with the message
            // below.
            url = key is "website" or "support" ? root : "";
        }

        if (string.IsNullOrEmpty(url))
        {
            ShowError("Ten link nie jest jeszcze ustawiony na stronie serwera.");
            return;
        }

        // Only absolute http and https addresses open. Anything else is logged by key only, not by
        // URL.
        if (!Uri.TryCreate(url, UriKind.Absolute, out var address)
            || (address.Scheme != Uri.UriSchemeHttp && address.Scheme != Uri.UriSchemeHttps))
        {
            Log.Write("link skipped: " + key);
            ShowError("Ten link nie jest jeszcze ustawiony na stronie serwera.");
            return;
        }

        Open(address.AbsoluteUri);
    }

    public void OpenInstallFolder()
    {
        // The folder is created first so the shell can open it before any client is installed.
        Directory.CreateDirectory(_settings.InstallDir);
        Open(_settings.InstallDir);
    }

    public void OpenLog() => Open(Log.FilePath);

    /// <summary>
    /// Copies the bundled licence notices to the data folder and opens them.
    /// </summary>
    public void OpenLicenses()
    {
        try
        {
            var target = Path.Combine(LauncherSettings.DataFolder, "LICENSES.txt");
            Directory.CreateDirectory(LauncherSettings.DataFolder);

            // The file is read from the application's own resources; if there is no such resource,
            // nothing happens.
            var resource = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/ZalteTro;component/Assets/LICENSES.txt"));
            if (resource is null) return;
            // File.Create overwrites the copy made by any earlier call.
            using (var source = resource.Stream)
            using (var file = File.Create(target))
                source.CopyTo(file);
            Open(target);
        }
        catch (Exception error) { Log.Error("licenses", error); }
    }

    public string CopyrightText => "© 2026 Renvira OTS. Wszelkie prawa zastrzeżone.";

    private static void Open(string target)
    {
        // With shell execution, the system picks the program for the target: a browser for links,
        // a file view for folders, an editor for text. Failures are only logged.
        try { Process.Start(new ProcessStartInfo(target) { UseShellExecute = true }); }
        catch (Exception error) { Log.Error("open " + target, error); }
    }

    // -------------------------------------------------------- progress bar

    private void ShowStage(string stage)
    {
        Stage = stage;
        Indeterminate = true; ShowTransfer = false; IsError = false;
    }

    /// <summary>
    /// Shows a full bar with no transfer details; ShowError below shows an empty bar with the error
    /// flag set.
    /// </summary>
    private void ShowReady(string stage)
    {
        Stage = stage;
        Indeterminate = false; Fraction = 1; ShowTransfer = false; BytesText = ""; IsError = false;
    }

    private void ShowError(string stage)
    {
        Stage = stage;
        Indeterminate = false; Fraction = 0; ShowTransfer = false; BytesText = ""; IsError = true;
    }

    public void ShowProgress(UpdateProgress progress)
    {
        Stage = progress.Stage;
        IsError = false;

        // An unknown total, or a total of zero or less, shows a moving bar. This also keeps the
        // division below from dividing by zero.
        if (progress.Indeterminate || progress.Total <= 0)
        {
            Indeterminate = true; ShowTransfer = false; BytesText = "";
            return;
        }

        Indeterminate = false; ShowTransfer = true;
        // With 342 884 352 of 526 385 152 bytes, Fraction is about 0.651, so the text reads "327
        // MB / 502 MB  (65%)". Math.Min keeps it at 1 or below if Done goes past Total.
        Fraction = Math.Min(1, (double)progress.Done / progress.Total);
        BytesText = $"{Megabytes(progress.Done)} / {Megabytes(progress.Total)}  ({(int)(Fraction * 100)}%)";
        // A speed of 1 byte per second or less counts as unknown and shows "-". For example, 13
        // 002 342.4 bytes per second shows as "12,4 MB/s".
        SpeedText = progress.BytesPerSecond > 1 ? Megabytes((long)progress.BytesPerSecond, precise: true) + "/s" : "-";

        // Remaining bytes divided by speed: 183 500 800 / 13 002 342.4 is about 14.1 s, shown as
        // "Pozostało: ~14 s". An unknown speed gives -1, which shows "-".
        var remaining = progress.BytesPerSecond > 1 ? (progress.Total - progress.Done) / progress.BytesPerSecond : -1;
        EtaText = remaining < 0 ? "Pozostało: -" : "Pozostało: ~" + Duration(remaining);
    }

    public static string Megabytes(long bytes, bool precise = false)
    {
        // Uses binary megabytes of 1 048 576 bytes, with a Polish decimal comma: 44 426 035 bytes
        // gives "42,4 MB", and 342 884 352 gives "327 MB".
        var megabytes = bytes / (1024.0 * 1024.0);
        // Less than a hundred megabytes is shown with one decimal place: otherwise the download looks stopped.
        var format = precise || megabytes < 100 ? "0.0" : "0";
        return megabytes.ToString(format, Polish) + " MB";
    }

    public static string Duration(double seconds)
    {
        // Rounds and never goes below 1 s. For example, 125 gives "2 min 5 s", 3725 gives "1 h 2
        // min", and 0.2 gives "1 s".
        var total = Math.Max(1, (int)Math.Round(seconds));
        return total < 60 ? total + " s" : total < 3600 ? total / 60 + " min " + total % 60 + " s" : total / 3600 + " h " + total % 3600 / 60 + " min";
    }

    /// <summary>
    /// Connection failures and timeouts get one fixed message; any other error shows its own text.
    /// </summary>
    private static string Friendly(Exception error) => error is System.Net.Http.HttpRequestException
        or System.Net.WebException or TaskCanceledException ? "brak połączenia z serwerem aktualizacji." : error.Message;

    /// <summary>
    /// Shows whether the client is installed and which release (checksum prefix and date) was last checked.
    /// </summary>
    private void UpdateClientInfo()
    {
        if (_manifest is null)
        {
            ClientInfo = "Klient: brak informacji o wersji";
            return;
        }

        var installed = File.Exists(ClientPath) ? "zainstalowany" : "niezainstalowany";
        // Shows the first 12 characters of ClientSha256, so the manifest must give at least that
        // many.
        ClientInfo = $"Klient: {installed}, wydanie {_manifest.ClientSha256.Substring(0, 12)} ({_manifest.Created})";
    }

    // ---------------------------------------- demo

    public void LoadDemo(string state, string apiJson = null)
    {
        // The demo JSON goes through the same ApiClient.Parse and ApplyApi path as live data;
        // apiJson replaces it when given.
        ApplyApi(ApiClient.Parse(apiJson ?? """
        {
         "server": {"online": true, "players": 1, "save": "05:00 CET", "exp": "×30 (1–199)", "frags": "White / Red / Black"},
         "news": [
          {"title": "Update v1.2.0", "date": "14.10.2028", "sections": [
           {"title": "Nowa zawartość", "kind": "new", "items": [
            "Dodano system Arcane Forge – ulepszanie ekwipunku i rozwój przedmiotów.",
            "Nowe lochy i wyzwania – w tym unikalni bossowie oraz specjalne nagrody.",
            "Wprowadzono Chaos Stones – nową walutę do rozwoju ekwipunku."]},
           {"title": "Zmiany i ulepszenia", "kind": "changes", "items": [
            "Zbalansowano respawny wybranych potworów.",
            "Poprawiono mapy i wydajność serwera.",
            "Ulepszono system nagród w eventach.",
            "Drobne zmiany w mechanikach klas oraz umiejętnościach."]},
           {"title": "Poprawki błędów", "kind": "fixes", "items": [
            "Naprawiono problem z wyświetlaniem efektów niektórych czarów.",
            "Usunięto błędy związane z zadaniami i postępami w wyzwaniach.",
            "Zaktualizowano zabezpieczenia i ogólną stabilność klienta."]}
          ]},
          {"title": "Update v1.1.0", "date": "01.09.2028", "sections": [
           {"title": "Nowa zawartość", "kind": "new", "items": ["Hala Szóstki - sześciu bossów setów.", "Trackery celów w lochach."]}
          ]}
         ],
         "links": {"website": "https://example.invalid/", "discord": "https://example.invalid/discord"},
         "about": [
          {"label": "Wersja", "value": "Tibia 8.60"},
          {"label": "EXP", "value": "×30 (1–199)"},
          {"label": "Save serwera", "value": "05:00 CET"},
          {"label": "System fragów", "value": "White / Red / Black"}
         ]
        }
        """));
        // A fixed line, because no manifest is loaded in the demo.
        ClientInfo = "Klient: zainstalowany, wydanie 3f9c2a71b0de (2026-11-09T09:30:00Z)";

        // "ready", "error" and "offline" show finished screens; any other state shows a download
        // in progress.
        switch (state)
        {
            case "ready":
                IsBusy = false; ShowReady("Klient jest aktualny - gotowy do gry"); CanPlay = true;
                break;
            case "error":
                IsBusy = false; ShowError("Nie udało się pobrać gry: brak połączenia z serwerem aktualizacji.");
                break;
            case "offline":
                IsBusy = false; StatusKind = "offline"; StatusText = "OFFLINE"; PlayersText = "";
                ShowReady("Klient jest aktualny - gotowy do gry"); CanPlay = true;
                break;
            default:
                IsBusy = true;
                // These numbers give 327 MB of 502 MB (65%), 12,4 MB/s and about 14 s left.
                ShowProgress(new UpdateProgress { Stage = "Aktualizacja klienta...", Done = 342_884_352, Total = 526_385_152, BytesPerSecond = 13_002_342.4 });
                break;
        }
    }

    private bool Set<T>(ref T field, T value, [CallerMemberName] string name = null)
    {
        // Equal values raise nothing. The return value tells callers such as Page whether anything
        // changed.
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        Raise(name);
        return true;
    }

    /// <summary>
    /// CallerMemberName fills in the calling property's name when no name is passed.
    /// </summary>
    private void Raise([CallerMemberName] string name = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
