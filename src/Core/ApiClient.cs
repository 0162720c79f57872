using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace ZalteTro.Core;

/// <summary>
/// Reads the server's page for the launcher: status, news, links and the About rows.
/// </summary>
internal static class ApiClient
{
    /// <summary>
    /// The one HttpClient that the Core classes share; a dead server ends in a
    /// TaskCanceledException once the timeout passes.
    /// </summary>
    public static HttpClient Http { get; } = new() { Timeout = TimeSpan.FromSeconds(20) };

    public static async Task<ServerApiData> LoadAsync(string baseUrl, CancellationToken token) =>
        Parse(await Http.GetStringAsync(baseUrl + "api.json", token));

    /// <summary>
    /// What the JSON leaves out keeps its default, so ApplyApi needs no checks.
    /// </summary>
    public static ServerApiData Parse(string json)
    {
        var root = JsonNode.Parse(json);
        var data = new ServerApiData
        {
            Status = root?["server"].Deserialize<ServerStatus>(JsonSerializerOptions.Web) ?? new(),
            News = root?["news"].Deserialize<List<NewsItem>>(JsonSerializerOptions.Web) ?? [],
            Links = root?["links"].Deserialize<Dictionary<string, string>>(JsonSerializerOptions.Web) ?? [],
            About = root?["about"].Deserialize<List<InfoRow>>(JsonSerializerOptions.Web) ?? [],
        };
        // The view draws no separator above the first section of a post.
        foreach (var post in data.News)
            if (post.Sections.Count > 0) post.Sections[0].First = true;
        return data;
    }
}
