/*
 * Builds Vevo search results from the JSON answer of one synchronous web request. Each video
 * becomes a result with its artists and title, duration, watch URL and optional thumbnail. The
 * results are tagged with the Vevo extractor for later youtube-dl use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeLix.Helper;
using Newtonsoft.Json.Linq;
using PrideTia.Model.DataTransferObjects;

namespace PrideTia.Model.Api.Vevo
{
    /// <summary>
    /// Asks Vevo's search service and turns its videos into shallow results whose pages
    /// youtube-dl can read later.
    /// </summary>
    public class VevoResultReceiver
    {
        private const string SearchUrl = "https://apiv2.vevo.com/search?q=";
        private const string Limit = "&videosLimit=";

        public List<Result> Search(string searchString, int maxResults)
        {
            // The text is escaped and null counts as empty: "a b" with 5 gives
            // q=a%20b&videosLimit=5.
            string url = SearchUrl + Uri.EscapeDataString(searchString ?? string.Empty) + Limit + maxResults;
            // .Result blocks until the request finishes or times out after 15000 ms, and a
            // non-JSON answer makes Parse throw.
            JObject response = JObject.Parse(InternetHelper.GetRequest(url, timeout: 15000).Result);
            // A missing "videos" array gives an empty list, and Take caps the count even if the
            // service sends more.
            return (response["videos"] as JArray ?? new JArray()).Take(maxResults).Select(video =>
            {
                // Artist names are joined with commas: ["A", "B"] gives "A, B", and the title
                // becomes "A, B - Song". With no artists the title stands alone.
                string artists = string.Join(", ", (video["artists"] as JArray ?? new JArray()).Select(artist => (string)artist["name"]));
                var result = new Result
                {
                    Extractor = YouTubeDlWrapper.ExtractorVevo,
                    Title = string.IsNullOrEmpty(artists) ? (string)video["title"] : artists + " - " + (string)video["title"],
                    Duration = YouTubeDlWrapper.FormatDuration(video["duration"]),
                    WebpageUrl = VevoSearcher.Protocol + VevoSearcher.BaseUrl + VevoSearcher.Watch + (string)video["isrc"],
                    platformType = new PlatformTypeObject(PlatformTypeObject.PlatformType.vevo, true)
                };
                // A thumbnail is added only when the video lists one.
                string thumbnail = (string)video["thumbnailUrl"];
                if (thumbnail != null)
                {
                    result.Thumbnails.Add(thumbnail);
                }
                return result;
            }).ToList();
        }
    }
}
