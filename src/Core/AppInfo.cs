using System.Linq;
using System.Reflection;

namespace ZalteTro.Core;

/// <summary>
/// What the build put into the assembly: the launcher's version and the server address.
/// </summary>
internal static class AppInfo
{
    /// <summary>
    /// The assembly version in three parts, e.g. "1.0.0".
    /// </summary>
    public static string Version { get; } = typeof(AppInfo).Assembly.GetName().Version.ToString(3);

    /// <summary>
    /// The address given with <c>-p:ServerUrl=…</c> at build time; empty when the build named none.
    /// </summary>
    public static string ServerUrl { get; } = typeof(AppInfo).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
        .FirstOrDefault(each => each.Key == "ServerUrl")?.Value ?? "";
}
