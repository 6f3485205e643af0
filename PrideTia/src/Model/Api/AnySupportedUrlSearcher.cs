/*
 * Searches YouTube for videos, either by passing a recognized YouTube link to a YouTubeDlWrapper
 * or by downloading HTML result pages and scraping them with CsQuery. Search drives the flow: a
 * direct link goes through SearchWithVideoUrl. Otherwise ParseSearchPage fetches one numbered page
 * at a time, turns each entry into a Result through CreateResult and its Parse helpers, and
 * reports how many pages the page links to. Results from every page build up in one list that
 * Search passes to each call. The class also builds and parses watch URLs and ranks a Result's
 * formats in GetBestVideoFormat.
 */
using AlbeLix.Helper;
using PrideTia.Model.DataTransferObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace PrideTia.Model.Api
{
    // This is mainly for youTube Video List searching
    public class AnySupportedUrlSearcher : IStreamingHostSearcher
    {
        private const string Protocol = "https://";
        private const string YouTubeUrl = "www.youtube.com";
        private const string SearchUrl = "/results?search_query=";
        private const string WatchUrl = "/watch?v=";
        private const string Pages = "&page=";
        private const string VideoListEntry = ".yt-lockup-video";
        private const string Thumb = ".yt-thumb video-thumb";
        private const string Time = ".video-time";
        private const string Title = ".yt-lockup-title";

        /// <summary>
        /// One wrapper instance per searcher; SearchWithVideoUrl stops it before each lookup.
        /// </summary>
        private readonly YouTubeDlWrapper _youTubeDlWrapper = new YouTubeDlWrapper();

        /// <summary>
        /// IsDirectUrl matches these as plain substrings, so a host appearing anywhere in the text
        /// counts.
        /// </summary>
        private readonly string[] YouTubeUrls = new string[] { "www.youtube.com", "www.youtu.be", "www.youtube.de" };

        private enum ThumbnailType
        {
            /// <summary>
            /// Each member maps to one fixed file name in GetThumbnailUrl; CreateResult always asks
            /// for Medium.
            /// </summary>
            SmallVariant1 = 0, SmallVariant2, SmallVariant3, Default, Medium, High, Max,
        }

        public static readonly string VideoIdParameter = "v";

        // turns csdom entry of youTube searchresult into a result
        private Result CreateResult(CsQuery.CQ entry)
        {
            Result result = new Result();
            string id = ParseVideoId(entry);
            result.Extractor = GetExtractorName();
            // The thumbnail URL is built from the parsed id, not read from the page markup.
            result.Thumbnails.Add(GetThumbnailUrl(id, ThumbnailType.Medium));
            result.Duration = ParseTime(entry);
            result.Title = ParseTitle(entry);
            result.WebpageUrl = GetUrlForVideo(id);
            return result;
        }

        // parses some total amount of result pages out of csdom of result page
        private static int ParseNumberOfResultPages(CsQuery.CQ dom)
        {
            // Anchors with a data-page attribute are grouped by its integer value, so repeated
            // links to one page count once; a non-numeric value makes int.Parse throw.
            var pageNumbers = (from x in dom.Select("a")["[data-page]"]
                               group x by int.Parse(x.GetAttribute("data-page")));
            // Appending 1 keeps Max from throwing when there are no such links; e.g. links to
            // pages 2, 3, 3 give 3, and no links give 1.
            return Math.Max(pageNumbers.Select(entry => entry.Key).Concat(new[] { 1 }).Max(), 1);
        }

        // parses time string out of csdom of youtube result entry
        private static string ParseTime(CsQuery.CQ entry)
        {
            return entry.Select(Time).Html();
        }

        // parses title out of csdom of youtube result entry
        private static string ParseTitle(CsQuery.CQ entry)
        {
            // The title block is re-rendered into its own document so the anchor lookup stays
            // inside it, and the title is that anchor's title attribute.
            return new CsQuery.CQ(entry.Select(Title).RenderSelection()).Select("a").Attr("title");
        }

        // parses id out of csdom of youtube result entry
        private static string ParseVideoId(CsQuery.CQ entry)
        {
            // Takes the text between the first and second '=' of the title link, e.g.
            // "/watch?v=abc" gives "abc"; a link without '=' throws.
            return entry.Select(Title).Select("a").Attr("href").Split(new[] { '=' })[1];
        }

        // create url for specific thumbnail
        private static string GetThumbnailUrl(string videoId, ThumbnailType type = ThumbnailType.Medium)
        {
            string url = "http://img.youtube.com/vi/" + videoId + "/";
            // An enum value outside the listed members leaves only the folder URL ending in '/'.
            switch (type)
            {
                case ThumbnailType.SmallVariant1: url += "1.jpg"; break;
                case ThumbnailType.SmallVariant2: url += "2.jpg"; break;
                case ThumbnailType.SmallVariant3: url += "3.jpg"; break;
                case ThumbnailType.Default: url += "default.jpg"; break;
                case ThumbnailType.Medium: url += "mqdefault.jpg"; break;
                case ThumbnailType.High: url += "hqdefault.jpg"; break;
                case ThumbnailType.Max: url += "maxresdefault.jpg"; break;
            }
            return url;
        }

        // parses thumbnail for specific result out of our csdom csdom 
        private static string ParseThumbnailUrl(CsQuery.CQ entry)
        {
            return entry.Select(Thumb).Select("img").Attr("src");
        }

        // create url from id
        public string GetUrlForVideo(string videoId)
        {
            return Protocol + YouTubeUrl + WatchUrl + videoId;
        }

        // check if url is from youtube
        public bool IsDirectUrl(string url)
        {
            // Null, empty or blank input is never treated as a link.
            if (string.IsNullOrWhiteSpace(url))
                return false;
            // check every youtube domain
            foreach (string video_url in YouTubeUrls)
            {
                if (url.Contains(video_url))
                    return true;
            }
            return false;
        }

        // get id from url
        public string GetVideoId(string url)
        {
            try
            {
                return GetYouTubeVideoIdByParameter(new Uri(url));
            }
            catch (Exception)
            {
                return null;
            }
        }

        // parse id from a youTube url
        private static string GetYouTubeVideoIdByParameter(Uri uri)
        {
            if (uri == null)
            {
                return null;
            }

            // A URL without a v parameter gives null.
            var parameters = HttpUtility.ParseQueryString(uri.Query);
            return parameters.Get(VideoIdParameter);
        }

        // gets name of extractor which is probably yotubedl's name of it
        public string GetExtractorName()
        {
            return YouTubeDlWrapper.ExtractorYouTube;
        }

        public string GetLabel()
        {
            return "Any";
        }

        public async Task<List<Result>> Search(string searchString, int maxResults)
        {
            // Caps the request at 1000 results whatever the caller passes.
            maxResults = Math.Min(maxResults, 1000);
            List<Result> results = new List<Result>();
            if (IsDirectUrl(searchString))
            {
                // If youtube-dl fails, the result is null and the link text falls through to an
                // ordinary keyword search.
                var result = SearchWithVideoUrl(searchString);
                if (result != null)
                {
                    results.Add(result);
                    return results;
                }
            }
            // Only spaces are rewritten, to '+'; the rest of the query is appended as given.
            string url = Protocol + YouTubeUrl + SearchUrl + searchString.Replace(" ", "+");

            int pageNumber = 1;
            // Each call appends one page's results and returns the page count it sees; the loop
            // goes on while that count exceeds the current page, e.g. a count of 3 fetches pages
            // 1, 2 and 3 and stops after 3.
            while (await ParseSearchPage(url, results, pageNumber) > pageNumber)
            {
                // Checked only after a whole page is added, so the list can overshoot before it is
                // trimmed.
                if (results.Count >= maxResults)
                {
                    results = results.Take(maxResults).ToList();
                    break;
                }
                pageNumber++;
            }
            // Trims again because the loop can also end by running out of pages.
            return results.Take(maxResults).ToList();
        }

        // searches with direct url to youtube result
        private Result SearchWithVideoUrl(string url)
        {
            try
            {
                Result result = null;
                if (url != null)
                {
                    _youTubeDlWrapper.Stop();
                    result = _youTubeDlWrapper.GetResultsForUrl(url);
                    // A null result from the wrapper makes this assignment throw, which the catch
                    // turns into null.
                    result.Extractor = GetExtractorName();
                }
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        // test youtube-dl functionality with a result and the requirements
        private int GetBestVideoFormat(Result param, YouTubeDlWrapper.FormatFilterOptions[] formatFilterOptions, bool containsAudioTrack)
        {
            // Keeps formats with video, and also with audio when containsAudioTrack is set, then
            // orders them best first by VideoWidth parsed as an integer, where unparsable counts
            // as 0.
            var orderedResult = param.Formats.Where(p => (p.HasAudioTrack || !containsAudioTrack) && p.HasVideoTrack).OrderByDescending(p =>
            {
                int height;
                if (!int.TryParse(p.VideoWidth, out height))
                    height = 0;
                return height;
            }).ThenByDescending(p =>
            {
                int bitrate;
                // VideoBitRate is used, with BitRate as the fallback when it is 0 or unparsable.
                if (!int.TryParse(p.VideoBitRate, out bitrate))
                    bitrate = 0;
                if (bitrate == 0)
                    if (!int.TryParse(p.BitRate, out bitrate))
                        bitrate = 0;
                return bitrate;
            }).ThenByDescending(p =>
            {
                // Remaining ties are broken by codec name: the two listed strings score 1 and 2,
                // anything else 0.
                int codecScore = 0;
                if ("vp8.0".Equals(p.VideoCodec.Trim()))
                    codecScore = 1;
                if ("mp4a.40.2".Equals(p.VideoCodec.Trim()))
                    codecScore = 2;
                return codecScore;
            });

            Format formatFound = null;
            // The array needs at least one element; a PreferredHeight of 0 means no height
            // preference, otherwise the best-ranked format whose VideoHeight equals it wins.
            if (formatFilterOptions[0] != null && formatFilterOptions[0].PreferredHeight != 0)
            {
                formatFound = orderedResult.FirstOrDefault(p =>
                {
                    int height;
                    if (!int.TryParse(p.VideoHeight, out height))
                        height = 0;
                    return height == formatFilterOptions[0]?.PreferredHeight;
                });
            }

            // Without a height match the top-ranked format is taken; if no format passed the
            // filter the result is -1.
            if (formatFound == null)
                formatFound = orderedResult.FirstOrDefault();
            if (formatFound == null)
                return -1;
            // The index refers to the unfiltered param.Formats list, not to the ordered sequence.
            return param.Formats.FindIndex(o => o == formatFound);

        }

        private async Task<int> ParseSearchPage(string url, List<Result> results, int pageNumber)
        {
            // The page number is appended as &page=n, and the request times out after 15000 ms.
            CsQuery.CQ dom = new CsQuery.CQ(await InternetHelper.GetRequest(url + Pages + pageNumber, timeout: 15000));
            // Each matched entry is rendered into its own document so CreateResult's selectors see
            // only that entry.
            results.AddRange(dom.Select(VideoListEntry)
                .Select(entry => new CsQuery.CQ(entry.Render()))
                .ToList()
                .Select(CreateResult).ToList());
            // The page count read from this same page controls whether Search's loop continues.
            return ParseNumberOfResultPages(dom);
        }
    }
}
