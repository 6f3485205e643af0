/*
 * Runs YouTubeDlWrapper and the searchers against the shared video-site fixture. The tests check
 * which format index each "best" property picks for catalogue entries with combined, separate or
 * audio-only tracks, and how yt-dlp failures map to YoutubeDlError. They also check playlist URL
 * extraction and how searchers recognise links and ids. Parse runs the wrapper on a catalogue
 * entry's watch URL, and Describe turns a format index into short text for the assertions.
 */
using PrideTia.Model;
using PrideTia.Model.Api;
using PrideTia.Model.DataTransferObjects;
using Tests.Support;
using Xunit;

namespace Tests.PrideTia
{
    /// <summary>
    /// Classes in this collection share one VideoSiteFixture instance, and xUnit does not run them
    /// in parallel with each other.
    /// </summary>
    [Collection(VideoSiteCollection.Name)]
    public class RuleTests
    {
        private readonly VideoSiteFixture _sites;

        /// <summary>
        /// Taking the fixture in the constructor makes xUnit start the shared server before any
        /// test here runs.
        /// </summary>
        public RuleTests(VideoSiteFixture sites)
        {
            _sites = sites;
        }

        /// <summary>
        /// With the default height of 0 the tallest format wins (480 for the Delta entry), while
        /// 240 makes the 240 format the best video.
        /// </summary>
        private static Result Parse(string name, int preferredHeight = 0)
        {
            return new YouTubeDlWrapper().GetResultsForUrl(VideoSiteFixture.WatchUrl(name), new YouTubeDlWrapper.FormatFilterOptions { PreferredHeight = preferredHeight });
        }

        private static string Describe(Result result, int index)
        {
            // A negative index gives "none", a video format gives its height plus "+audio" when it
            // also has sound (for example "480+audio"), and an audio-only format gives "audio".
            return index < 0 ? "none" : result.Formats[index].HasVideoTrack ? result.Formats[index].VideoHeight + (result.Formats[index].HasAudioTrack ? "+audio" : "") : "audio";
        }

        [Fact]
        public void TheBestFormatsFollowTheTracksAndThePreferredHeight()
        {
            // The Delta entry has 240p and 480p files with sound plus a separate audio file, so
            // each best-format property picks a different one of them.
            Result sizes = Parse("Delta - Sizes Video");
            Assert.Equal("480+audio", Describe(sizes, sizes.BestVideoFormat));
            Assert.Equal("480+audio", Describe(sizes, sizes.BestVideoFormatWithAudio));
            Assert.Equal("audio", Describe(sizes, sizes.BestAudioFormat));
            Assert.Equal("240+audio", Describe(sizes, sizes.BestAudioFormatWithSmallestVideo));

            Result preferred = Parse("Delta - Sizes Video", 240);
            Assert.Equal("240+audio", Describe(preferred, preferred.BestVideoFormat));

            // The Night entry has only a silent 240-high video and a separate audio file, so no
            // format has both tracks and that index is negative.
            Result separate = Parse("Beta Crew - Night Video");
            Assert.Equal("240", Describe(separate, separate.BestVideoFormat));
            Assert.Equal("none", Describe(separate, separate.BestVideoFormatWithAudio));
            Assert.Equal("audio", Describe(separate, separate.BestAudioFormat));

            // The Echo entry is a single mp3 with no video, so the extension comes from that file
            // and the m4a comes from the separate audio of the Night entry.
            Result audioOnly = Parse("Echo - Radio");
            Assert.Equal("none", Describe(audioOnly, audioOnly.BestVideoFormat));
            Assert.Equal("audio", Describe(audioOnly, audioOnly.BestAudioFormat));
            Assert.Equal("mp3", YouTubeDlWrapper.GetAudioExtension(audioOnly.Formats[0]));
            Assert.Equal("m4a", YouTubeDlWrapper.GetAudioExtension(separate.Formats[separate.BestAudioFormat]));
        }

        [Fact]
        public void YoutubeDlFailuresAreMappedToTheirError()
        {
            // ProgramPath is static and set by the shared fixture, so it is restored in finally
            // for the other tests.
            string program = YouTubeDlWrapper.ProgramPath;
            try
            {
                YouTubeDlWrapper.ProgramPath = "/nonexistent/youtube-dl";
                Assert.Equal(YouTubeDlWrapper.YoutubeDlError.YouTubeDlNotFound, Assert.Throws<YoutubeDlException>(() => Parse("Echo - Radio")).Error);
            }
            finally
            {
                YouTubeDlWrapper.ProgramPath = program;
            }

            var wrapper = new YouTubeDlWrapper();
            // Text that is not a link maps to NoSuitableVideoFound, while a well-formed link to an
            // unknown video maps to Other.
            Assert.Equal(YouTubeDlWrapper.YoutubeDlError.NoSuitableVideoFound, Assert.Throws<YoutubeDlException>(() => wrapper.GetResultsForUrl("not a url")).Error);
            Assert.Equal(YouTubeDlWrapper.YoutubeDlError.Other, Assert.Throws<YoutubeDlException>(() => wrapper.GetResultsForUrl("https://www.youtube.com/watch?v=missing")).Error);
        }

        /// <summary>
        /// The list parameter may be first, last or after t, and links without a scheme are
        /// accepted; lists starting with "RD" and links without a list give null.
        /// </summary>
        [Theory]
        [InlineData("https://www.youtube.com/watch?v=abc&list=PL1", "https://www.youtube.com/playlist?list=PL1")]
        [InlineData("youtu.be/abc?list=PL2&t=7", "https://www.youtube.com/playlist?list=PL2")]
        [InlineData("https://www.youtube.com/watch?v=abc&t=7&list=PL3", "https://www.youtube.com/playlist?list=PL3")]
        [InlineData("https://www.youtube.com/watch?v=abc&list=RDabc", null)]
        [InlineData("youtu.be/abc?list=RDabc&t=7", null)]
        [InlineData("https://www.youtube.com/watch?v=abc", null)]
        public void PlaylistUrls(string link, string expected)
        {
            Assert.Equal(expected, YouTubePlayListSearcher.getPlaylistUrl(link));
        }

        [Fact]
        public void SearchersTellTheirLinksAndIds()
        {
            // A link counts as direct and plain words do not; the video id is read from v even
            // when a list parameter follows it.
            var any = new AnySupportedUrlSearcher();
            Assert.True(any.IsDirectUrl("https://www.youtube.com/watch?v=abc"));
            Assert.False(any.IsDirectUrl("sunny video"));
            Assert.Equal("abc", any.GetVideoId("https://www.youtube.com/watch?v=abc&list=PL1"));
            Assert.Null(any.GetVideoId("not a url"));

            var vevo = new VevoSearcher();
            // The Vevo id makes a round trip through GetUrlForVideo, and a YouTube link yields no
            // Vevo id.
            Assert.Equal("USX123", vevo.GetVideoId(vevo.GetUrlForVideo("USX123")));
            Assert.Null(vevo.GetVideoId("https://www.youtube.com/watch?v=abc"));
            Assert.True(vevo.IsDirectUrl(vevo.GetUrlForVideo("USX123")));
            Assert.False(vevo.IsDirectUrl("vevo"));
        }
    }
}
