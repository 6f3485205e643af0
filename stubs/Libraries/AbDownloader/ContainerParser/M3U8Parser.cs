// Stand-in for AbDownloader.ContainerParser.M3U8Parser (the maker's download library, not
// available): the media segments of an HLS playlist; a master playlist gives its first variant's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace AbDownloader.ContainerParser
{
    public class M3U8Parser
    {
        public List<Uri> GetSegments(Uri playlist)
        {
            string text;
            using (var client = new WebClient())
            {
                text = client.DownloadString(playlist);
            }
            var uris = text.Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0 && !line.StartsWith("#")).Select(line => new Uri(playlist, line)).ToList();
            return text.Contains("#EXT-X-STREAM-INF") && uris.Count > 0 ? GetSegments(uris[0]) : uris;
        }
    }
}
