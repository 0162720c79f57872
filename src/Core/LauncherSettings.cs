using System;
using System.IO;
using System.Text.Json;

namespace ZalteTro.Core;

/// <summary>
/// The user's settings, kept as JSON in the data folder and read back at the next start.
/// </summary>
internal sealed class LauncherSettings
{
    /// <summary>
    /// LocalApplicationData/ZalteTro: the settings, the log and the licence notices.
    /// </summary>
    public static string DataFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZalteTro");

    private static string FilePath => Path.Combine(DataFolder, "settings.json");

    public string InstallDir { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RenviraOTS");
    public bool CloseOnPlay { get; set; }
    /// <summary>
    /// SHA-256 of the client release last verified in InstallDir, so a normal check need not hash
    /// the client again.
    /// </summary>
    public string VerifiedSha256 { get; set; } = "";

    /// <summary>
    /// A missing or unreadable file gives the defaults.
    /// </summary>
    public static LauncherSettings Load()
    {
        try { return JsonSerializer.Deserialize<LauncherSettings>(File.ReadAllText(FilePath), JsonSerializerOptions.Web) ?? new(); }
        catch (Exception) { return new(); }
    }

    public void Save()
    {
        Directory.CreateDirectory(DataFolder);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(this, JsonSerializerOptions.Web));
    }
}
