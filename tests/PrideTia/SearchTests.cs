/*
 * Runs SearchModel and the searchers against the fixture's local server, as the app's song and
 * link searches do. The tests cover a text search grouped per hoster, a playlist link expanded to
 * its items, a direct link resolved through yt-dlp, and ParseModel filling in a shallow result in
 * the background.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PrideTia.Model;
using PrideTia.Model.Api;
using PrideTia.Model.DataTransferObjects;
using PrideTia.ViewModel.ViewModels;
using Tests.Support;
using VideoSites;
using Xunit;

namespace Tests.PrideTia
{
    [Collection(VideoSiteCollection.Name)]
    public class SearchTests
    {
        private readonly VideoSiteFixture _sites;

        public SearchTests(VideoSiteFixture sites)
        {
            _sites = sites;
        }

        [Fact]
        public async Task SongSearchGroupsResultsPerHostWithoutDeletedEntries()
        {
            // The query "video" matches most catalogue titles, including the deleted entry.
            var search = new SearchModel { SearchString = VideoSiteFixture.Query };

            await search.StartSongSearch();

            // One group per hoster, in the order Any then Vevo.
            Assert.Equal(new[] { "Any", "Vevo" }, search.Results.Select(group => group.HosterLabel));
            foreach (var group in search.Results)
            {
                // Five of the six entries are left: the second result page was read too.
                Assert.Equal(5, group.Results.Count);
                // The fixture's "[Deleted video]" entry matches the query but must not appear in
                // any group.
                Assert.All(group.Results, result =>
                {
                    Assert.DoesNotContain("deleted", result.Title.ToLower());
                    Assert.False(string.IsNullOrEmpty(result.Duration));
                    Assert.False(string.IsNullOrEmpty(result.WebpageUrl));
                    Assert.NotEmpty(result.Thumbnails);
                });
            }
            // The catalogue clips are one second long, which is shown as "0:01".
            Assert.Contains(search.Results[0].Results, result => result.Title == "Beta Crew - Night Video" && result.Duration == "0:01");
        }

        [Fact]
        public async Task APlaylistLinkGivesItsItemsAndARelatedListNone()
        {
            // "Gamma - Road One" lies in the fixture's playlist folder, so its link carries both a
            // video id and a list id.
            string videoId = Catalogue.IdOf("Gamma - Road One");
            var search = new SearchModel { SearchString = $"https://www.youtube.com/watch?v={videoId}&list={Catalogue.PlaylistIdOf(VideoSiteFixture.Playlist)}" };

            await search.StartSongSearch();

            // A playlist link gives a single YouTube group holding the playlist's items in order,
            // each marked as a playlist item.
            Assert.Equal("YouTube", search.Results.Single().HosterLabel);
            Assert.Equal(new[] { "Gamma - Road One", "Gamma - Road Two" }, search.Results[0].Results.Select(result => result.Title));
            Assert.All(search.Results[0].Results, result => Assert.True(result.isPlayListItem));
            // A list id starting with "RD" gives no playlist, in line with getPlaylistUrl
            // returning null for it.
            Assert.Empty(await new YouTubePlayListSearcher().Search($"https://www.youtube.com/watch?v={videoId}&list=RD{videoId}"));
        }

        [Fact]
        public async Task ADirectLinkGivesTheFullResultFromYoutubeDl()
        {
            var results = await new AnySupportedUrlSearcher().Search(VideoSiteFixture.WatchUrl("Alpha Band - Sunny Video"), 20);

            Result result = results.Single();
            // A direct link gives a full result with formats, not a shallow search entry.
            Assert.False(result.IsShallow);
            Assert.Equal(YouTubeDlWrapper.ExtractorYouTube, result.Extractor);
            // yt-dlp reads the page with its html5 extractor, which numbers the media it finds: " (1)".
            Assert.Equal("Alpha Band - Sunny Video (1)", result.Title);
            // Every format URL starts with the local server's base URL, so yt-dlp was pointed at
            // it and not at the public site.
            Assert.All(result.Formats, format => Assert.StartsWith(_sites.Server.BaseUrl, format.Url));
            // The clip is one mp4 with both tracks, so the first format is the best video and the
            // best video with audio.
            Assert.Equal(0, result.BestVideoFormat);
            Assert.Equal(0, result.BestVideoFormatWithAudio);
        }

        [Fact]
        public void ParseModelTurnsAShallowResultIntoTheFullOne()
        {
            // A result with only an extractor and a page URL counts as shallow.
            var shallow = new Result { Extractor = YouTubeDlWrapper.ExtractorYouTube, WebpageUrl = VideoSiteFixture.WatchUrl("Alpha Band - Rainy Video") };
            // Only setting Result starts the parse; the test then just polls the model.
            var parse = new ParseModel { Result = shallow };

            // Polls up to 300 times 100 ms, about 30 seconds, until the result is full and parsing
            // has stopped.
            for (int i = 0; i < 300 && (parse.Result.IsShallow || parse.IsParsing); i++)
            {
                Thread.Sleep(100);
            }

            Assert.False(parse.Result.IsShallow);
            Assert.False(parse.IsParsing);
            Assert.NotEmpty(parse.Result.Formats);
        }
    }
}
