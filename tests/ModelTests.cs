using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZalteTro.Core;

namespace ZalteTro.Tests;

public sealed class ModelTests
{
    [Fact]
    public void SettingsChangedInTheModelAreReadBackAtTheNextStart()
    {
        // Nothing here saves explicitly, so the model must write the settings as each property is
        // set for Load to see them.
        var model = new MainViewModel("", new LauncherSettings { VerifiedSha256 = "ab12" });
        model.InstallDir = Path.Combine(Path.GetTempPath(), "gry");
        model.CloseOnPlay = true;

        var loaded = LauncherSettings.Load();
        Assert.Equal((model.InstallDir, true, "ab12"), (loaded.InstallDir, loaded.CloseOnPlay, loaded.VerifiedSha256));
    }

    [Fact]
    public void ABrokenSettingsFileGivesTheDefaults()
    {
        // The file is cut off mid-value, so Load has to fall back to the defaults instead of
        // throwing.
        Directory.CreateDirectory(LauncherSettings.DataFolder);
        File.WriteAllText(Path.Combine(LauncherSettings.DataFolder, "settings.json"), "{ \"closeOnPlay\": tr");

        var loaded = LauncherSettings.Load();
        Assert.Equal((new LauncherSettings().InstallDir, false, ""), (loaded.InstallDir, loaded.CloseOnPlay, loaded.VerifiedSha256));
    }

    [Fact]
    public void AnErrorIsLoggedWithItsContext()
    {
        Log.Error("update", new InvalidDataException("zły plik"));
        Assert.Contains("update: System.IO.InvalidDataException: zły plik", File.ReadAllText(Log.FilePath));
    }

    [Fact]
    public void APageBringsItsTitleAndIcon()
    {
        var model = new MainViewModel("", new LauncherSettings());
        var raised = new List<string>();
        model.PropertyChanged += (_, e) => raised.Add(e.PropertyName);

        model.Page = "settings";
        Assert.Equal(("USTAWIENIA", "\uF013", true, false, false), (model.PageTitle, model.PageGlyph, model.IsSettings, model.IsHome, model.PageUsesSwords));
        // Other names may be raised too; each of these five only has to be among them.
        Assert.Superset(new HashSet<string> { "IsSettings", "IsHome", "PageTitle", "PageGlyph", "PageUsesSwords" }, raised.ToHashSet());
    }

    [Fact]
    public void TheDemoShowsItsStateWithTheSampleOrTheGivenData()
    {
        var model = new MainViewModel("", new LauncherSettings());
        model.LoadDemo("progress");
        Assert.Equal("Update v1.2.0", model.LatestNews.Title);
        // The sample numbers use a comma as the decimal separator.
        Assert.Equal(("327 MB / 502 MB  (65%)", "12,4 MB/s", "Pozostało: ~14 s"), (model.BytesText, model.SpeedText, model.EtaText));

        model = new MainViewModel("", new LauncherSettings());
        // The demo state decides the status text even though the given data says online, while the
        // about list and CanPlay come from the data.
        model.LoadDemo("offline", """{"server": {"online": true}, "about": [{"label": "Wersja", "value": "8.60"}]}""");
        Assert.Equal(("OFFLINE", "8.60", true), (model.StatusText, model.About[0].Value, model.CanPlay));
    }
}
