using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZalteTro.Core;

namespace ZalteTro.Tests;

public sealed class ServerPageTests
{
    [Fact]
    public async Task TheSitesPageFillsStatusNewsAndAbout()
    {
        using var site = new TestSite();
        site.Add("api.json", Encoding.UTF8.GetBytes("""
            {"server": {"online": true, "players": 1234, "save": "05:00 CET", "exp": "×30", "frags": " "},
             "news": [{"title": "v2", "date": "14.10", "sections": [{"title": "Nowe", "kind": "new", "items": ["a"]}, {"title": "Inne"}]},
                      {"title": "v1", "sections": [{"title": "Stare"}]}],
             "about": [{"label": "EXP", "value": "×30"}]}
            """));
        // The address without its slash is mended by the model before any file name is added.
        var model = new MainViewModel(site.Url.TrimEnd('/'), new LauncherSettings());

        // The manifest is fetched from BaseUrl, so the mended address is what the request uses.
        model.ApplyApi(await ApiClient.LoadAsync(model.BaseUrl, CancellationToken.None));

        Assert.Equal(("online", "ONLINE", "Graczy: 1234"), (model.StatusKind, model.StatusText, model.PlayersText));
        // The frags value is a single space, and its expected text keeps that space in front of
        // the dash, unlike the missing save value.
        Assert.Equal(("Save: 05:00 CET", "EXP Rate: ×30", "Frag System:  -"), (model.SaveText, model.ExpText, model.FragsText));
        Assert.Equal("v2", model.LatestNews.Title);
        // Only the first section of each news item is marked First.
        Assert.Equal([true, false], model.LatestNews.Sections.ConvertAll(each => each.First));
        // The marking restarts for every news item, not only the latest.
        Assert.True(model.AllNews[1].Sections[0].First);
        Assert.Equal("×30", model.About[0].Value);
        // The placeholder is empty whenever there is news.
        Assert.Equal("", model.NewsPlaceholder);
    }

    [Fact]
    public void AnOfflineServerShowsNoPlayers()
    {
        var model = new MainViewModel("", new LauncherSettings());
        // The player count is dropped when the server is offline.
        model.ApplyApi(ApiClient.Parse("""{"server": {"online": false, "players": 5}}"""));
        Assert.Equal(("offline", "OFFLINE", ""), (model.StatusKind, model.StatusText, model.PlayersText));
    }

    [Fact]
    public void WhatThePageLeavesOutKeepsItsDefault()
    {
        var model = new MainViewModel("", new LauncherSettings());
        model.ApplyApi(ApiClient.Parse("{}"));
        Assert.Equal(("unknown", "BRAK DANYCH", "", "Save: -"), (model.StatusKind, model.StatusText, model.PlayersText, model.SaveText));
        Assert.False(model.HasNews);
        Assert.Equal("Brak aktualności.", model.NewsPlaceholder);
        Assert.Empty(model.About);
    }

    [Fact]
    public async Task AMissingPageOrAStoppedSiteThrows()
    {
        var site = new TestSite();
        // Both a page the site does not serve and a stopped site surface as HttpRequestException.
        await Assert.ThrowsAsync<HttpRequestException>(() => ApiClient.LoadAsync(site.Url, CancellationToken.None));
        site.Dispose();
        await Assert.ThrowsAsync<HttpRequestException>(() => ApiClient.LoadAsync(site.Url, CancellationToken.None));
    }

    [Fact]
    public void UnsetAndNonHttpLinksAreRefused()
    {
        var model = new MainViewModel("", new LauncherSettings());
        model.ApplyApi(ApiClient.Parse("""{"links": {"account": "javascript:alert(1)"}}"""));

        // A non-http link is refused, flagged as an error and logged.
        model.OpenLink("account");
        Assert.True(model.IsError);
        Assert.Contains("link skipped: account", File.ReadAllText(Log.FilePath));

        // A link the page never set only shows a message and is not logged.
        model.OpenLink("discord");
        Assert.Equal("Ten link nie jest jeszcze ustawiony na stronie serwera.", model.Stage);
        Assert.DoesNotContain("link skipped: discord", File.ReadAllText(Log.FilePath));
    }
}
