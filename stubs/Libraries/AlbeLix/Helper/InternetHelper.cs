// Stand-in for AlbeLix.Helper.InternetHelper (the maker's library, not available): a plain HTTP GET,
// and the one place that points the fixed public hosts at the video-site stand-in.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace AlbeLix.Helper
{
    public static class InternetHelper
    {
        /// <summary>
        /// Holds the base URL of the video-site stand-in (for example http://127.0.0.1:8123). Unset,
        /// every URL is used as it is.
        /// </summary>
        public const string StandInVariable = "VIDEO_SITES_BASE_URL";

        private static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        /// <summary>
        /// With the stand-in set, an absolute http(s) URL keeps its path and query and goes to the
        /// stand-in's host instead.
        /// </summary>
        public static string PointAtStandIn(string url)
        {
            string baseUrl = Environment.GetEnvironmentVariable(StandInVariable);
            if (string.IsNullOrWhiteSpace(baseUrl) || string.IsNullOrWhiteSpace(url))
            {
                return url;
            }
            string withScheme = url.Contains("://") ? url : "https://" + url;
            Uri uri;
            if (!Uri.TryCreate(withScheme, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
            {
                return url;
            }
            return baseUrl.TrimEnd('/') + uri.PathAndQuery;
        }

        public static async Task<string> GetRequest(string url, int timeout)
        {
            using (var cancellation = new CancellationTokenSource(timeout))
            using (var response = await Client.GetAsync(PointAtStandIn(url), cancellation.Token))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }
    }
}
