using System.Collections.Generic;

namespace ZalteTro.Core;

/// <summary>
/// Live status of the game server.
/// </summary>
internal sealed class ServerStatus
{
    /// <summary>
    /// <c>true</c> online, <c>false</c> offline, <c>null</c> unknown.
    /// </summary>
    public bool? Online { get; set; }
    /// <summary>
    /// Shown only when Online is true.
    /// </summary>
    public int Players { get; set; }
    public string Save { get; set; } = "";
    public string Exp { get; set; } = "";
    public string Frags { get; set; } = "";
}

/// <summary>
/// Section of a news post; its kind picks the icon.
/// </summary>
internal sealed class NewsSection
{
    /// <summary>
    /// Set by ApiClient on each post's first section; the view draws no separator above it.
    /// </summary>
    public bool First { get; set; }
    public string Title { get; set; } = "";
    public string Kind { get; set; } = "";
    /// <summary>
    /// Any unknown or empty kind gets the scroll icon.
    /// </summary>
    public string Glyph => Kind switch
    {
        "new" => "\uF521",       // crown
        "changes" => "\uF013",   // gear
        "fixes" => "\uF7D9",     // tools
        _ => "\uF70E",           // scroll
    };
    public List<string> Items { get; set; } = [];
}

/// <summary>
/// News post: title, date, optional link and its sections.
/// </summary>
internal sealed class NewsItem
{
    public string Title { get; set; } = "";
    public string Date { get; set; } = "";
    public string Link { get; set; } = "";
    public List<NewsSection> Sections { get; set; } = [];
}

/// <summary>
/// Row of the “About the server” page.
/// </summary>
internal sealed class InfoRow
{
    public string Label { get; set; } = "";
    public string Value { get; set; } = "";
}

/// <summary>
/// Everything the server's site provides for the launcher.
/// </summary>
internal sealed class ServerApiData
{
    /// <summary>
    /// Every member starts non-null, so ApplyApi can read them without checks even when the
    /// response leaves them out.
    /// </summary>
    public ServerStatus Status { get; set; } = new();
    public List<NewsItem> News { get; set; } = [];
    public Dictionary<string, string> Links { get; set; } = [];
    public List<InfoRow> About { get; set; } = [];
}
