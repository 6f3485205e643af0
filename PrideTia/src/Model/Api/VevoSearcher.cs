using PrideTia.Model.Api.Vevo;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PrideTia.Model.DataTransferObjects;

namespace PrideTia.Model.Api
{
    // Search class for vevo
    // Uses VevoResultReceiver
    public class VevoSearcher : IStreamingHostSearcher
    {
        public static readonly string Protocol = "https://";
        public static readonly string BaseUrl = "www.vevo.com";
        public static readonly string Watch = "/watch/";

        // Vevo Receiver to do api calls with Vevo Logic... see VevoResultReceiver for more information
        private VevoResultReceiver _vevoReceiver = new VevoResultReceiver();

        public async Task<List<Result>> Search(string searchString, int maxResults)
        {
            // Task.Run moves the receiver's synchronous Search call off the caller's thread.
            return await Task.Run(() => _vevoReceiver.Search(searchString, maxResults));
        }

        public string GetUrlForVideo(string id)
        {
            return Protocol + BaseUrl + Watch + id;
        }

        public string GetVideoId(string url)
        {
            if (!url.Contains(BaseUrl))
                return null;
            return url.Split('/').Last();
        }

        public string GetExtractorName()
        {
            return YouTubeDlWrapper.ExtractorVevo;
        }

        public string GetLabel()
        {
            return "Vevo";
        }

        // bad logic - as possible fallback
        public bool IsDirectUrl(string url)
        {
            // Any text containing the host counts as a direct link.
            if (!string.IsNullOrWhiteSpace(url) && url.Contains(BaseUrl))
                return true;
            return false;
        }
    }
}
