using AlbeLix.Helper;
using PrideTia.Model.DataTransferObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PrideTia.Model.Api
{
    // Youtube Playlist Searcher
    // Requirements: you need a url based on specific logic such as - "list=*type***"
    public class YouTubePlayListSearcher : IStreamingHostSearcher
    {
        private readonly YouTubeDlWrapper _youTubeDlWrapper = new YouTubeDlWrapper();

        private readonly string[] YouTubeUrls = new string[] { "www.youtube.com", "youtu.be/", "www.youtube.de" };

        public static readonly string VideoIdParameter = "v";

        private const string PlaylistClass = ".pl-video.yt-uix-tile";

        private enum ThumbnailType
        {
            SmallVariant1 = 0, SmallVariant2, SmallVariant3, Default, Medium, High, Max,
        }

        private const string Protocol = "https://";
        private const string YouTubeUrl = "www.youtube.com";
        private const string SearchUrl = "/results?search_query=";
        private const string WatchUrl = "/watch?v=";
        private const string Pages = "&page=";

        // transform url playlistlink for our special case
        // youtu.be/fH2Be9Kwtio?list=RDfH2Be9Kwtio&t=7 -> the playlist could be a 'related list' which is meaningless if probably not wanted
        // youtu.be/fH2Be9Kwtio?list=RDfH2Be9Kwtio -> remove this link because it could be a related list which is mininingless for this app
        // only if list does not start with RD it is not a related list and give it back
        public static string getPlaylistUrl(string str)
        {
            // The check ignores case but the split is case-sensitive, so "LIST=" passes here yet
            // does not split.
            if (str.ToLower().Contains("list="))
            {
                // Splitting on "list=", each part cut at its first "&", puts the part before the
                // list in [0] and the list id in [1], wherever the list stands among the
                // parameters; e.g. "youtube.com/watch?v=abc&t=7&list=PL1" gives
                // ["youtube.com/watch?v=abc", "PL1"].
                var splitted = str.Split(new string[] { "list=" }, StringSplitOptions.RemoveEmptyEntries).Select(part => part.Split('&')[0]).ToArray();
                if(splitted != null && splitted.Length >= 2)
                {
                    var containsSearchLink = splitted[0].Split(new string[] { "?v=" }, StringSplitOptions.RemoveEmptyEntries);
                    // For youtu.be links the video id sits in the path, so the split uses "/" and
                    // "?" and the id ends up last.
                    if (splitted[0].Contains("youtu.be"))
                    {
                        containsSearchLink = splitted[0].Split(new string[] { "/", "?" }, StringSplitOptions.RemoveEmptyEntries);
                    }
                    if (containsSearchLink != null && containsSearchLink.Length >= 2)
                    {
                        // A list id that is "RD" plus the same video id is a related list, e.g.
                        // video abc with list RDabc, and yields null.
                        if(splitted[1].Equals("RD" + containsSearchLink.Last())){
                            return null;
                        }
                    }
                    return "https://www.youtube.com/playlist?list=" + splitted[1];
                }
            }
            return null;
        }
        
        // for search a playlist searchString must contain "list=" with greater than 2 chars
        public async Task<List<Result>> SearchPlayList(string searchString)
        {
            string url = getPlaylistUrl(searchString);
            List<Result> playlistresults = new List<Result>();
            if (url == null) return playlistresults;
            CsQuery.CQ dom = new CsQuery.CQ(await InternetHelper.GetRequest(url, timeout: 15000));
            playlistresults.AddRange(dom.Select(PlaylistClass)
                .Select(entry => new CsQuery.CQ(entry.Render()))
                .ToList()
                .Select(CreateResult).ToList());
            // Drops null entries; CreateResult does not itself return null, so this only filters
            // nulls that reach the list.
            playlistresults.RemoveAll(item => item == null);
            return playlistresults;
        }
        // creates result object for result list view
        private Result CreateResult(CsQuery.CQ entry)
        {
            Result result = new Result();
            string id = ParseVideoId(entry);
            result.Extractor = GetExtractorName();
            // A null id still builds thumbnail and page urls, just without an id.
            result.Thumbnails.Add(GetThumbnailUrl(id, ThumbnailType.Medium));
            result.Duration = ParseTime(entry);
            result.Title = ParseTitle(entry);
            result.WebpageUrl = GetUrlForVideo(id);
            result.platformType = new PlatformTypeObject(PlatformTypeObject.PlatformType.youtubeplaylist, true);
            return result;
        }

        // parses time out of overview entry
        private string ParseTime(CsQuery.CQ entry)
        {
            try
            {
                return entry.Select(".timestamp").Children("span").Text();
            }
            catch (Exception)
            {
                return null;
            }
            
        }

        // parses title from overview entry
        private string ParseTitle(CsQuery.CQ entry)
        {
            try
            {
                return entry.Attr("data-title");
            }
            catch (Exception)
            {
                return null;
            }
        }

        // parses thumbnailurl
        private static string GetThumbnailUrl(string videoId, ThumbnailType type = ThumbnailType.Medium)
        {
            string url = "http://img.youtube.com/vi/" + videoId + "/";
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

        // not used
        private string getResultId(CsQuery.CQ entry)
        {
            return ParseVideoId(entry);
        }

        // parses youtubeid for overview entry
        private static string ParseVideoId(CsQuery.CQ entry)
        {
            try
            {
                // Second token after splitting the href on '=' and '&'; for
                // "/watch?v=abc&list=PL1" that is "abc". Any failure gives a null id.
                return entry.Select("a").Attr("href").Split(new string[] { "=","&" }, StringSplitOptions.RemoveEmptyEntries)[1];
            }
            catch(Exception)
            {
                return null;
            }
        }

        // Searcher Interface implementation
        public Task<List<Result>> Search(string searchString, int maxResults = 0)
        {
            return SearchPlayList(searchString);
        }

        // bad logic... probably weird complexity on long urls
        public bool IsDirectUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return false;
            // check every youtube domain
            foreach (string video_url in YouTubeUrls)
            {
                if (url.Contains(video_url))
                {
                    if (!url.Contains("&index="))
                    {
                        var result = SearchPlayList(url);
                        // Blocks on a full network fetch of the playlist, so this check can take
                        // up to the 15000 ms request timeout.
                        result.Wait();
                        if(result.Result.Count() != 0){
                            return true;
                        }
                        return false;
                    }
                }
            }
            return false;
        }

        // generic url func
        public string GetUrlForVideo(string videoId)
        {
            return Protocol + YouTubeUrl + WatchUrl + videoId;
        }

        public string GetExtractorName()
        {
            return YouTubeDlWrapper.ExtractorYouTube;
        }

        public string GetLabel()
        {
            return "YouTube";
        }
    }
}
