// Part of the video-site stand-in: serves the catalogue on 127.0.0.1 in the markup the searchers
// parse, watch pages whose HTML5 sources the real youtube-dl reads, thumbnails made with ffmpeg,
// the media files (with byte ranges), Vevo's search as JSON and, for the album service, the
// playlists as releases with their tracks and covers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;

namespace VideoSites
{
    public class VideoSiteServer : IDisposable
    {
        private const int PageSize = 4;

        private readonly Catalogue _catalogue;
        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, byte[]> _thumbnails = new ConcurrentDictionary<string, byte[]>();

        public VideoSiteServer(string catalogueFolder, int port = 0)
        {
            _catalogue = new Catalogue(catalogueFolder);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            Task.Run(Serve);
        }

        public string BaseUrl { get; }

        /// <summary>Media are sent at this many bytes a second; 0 sends them at once.</summary>
        public int BytesPerSecond { get; set; }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.Url.AbsolutePath;
                NameValueCollection query = HttpUtility.ParseQueryString(context.Request.Url.Query);
                string[] segments = path.Trim('/').Split('/');
                if (path == "/results")
                    Html(context, ResultsPage(query["search_query"], int.TryParse(query["page"], out int page) ? page : 1));
                else if (path == "/playlist")
                    Html(context, PlaylistPage(query["list"]));
                else if (path == "/watch" && _catalogue.Find(query["v"]) != null)
                    Html(context, WatchPage(_catalogue.Find(query["v"])));
                else if (segments.Length == 2 && segments[0] == "watch" && _catalogue.Find(segments[1]) != null)
                    Html(context, WatchPage(_catalogue.Find(segments[1])));
                else if (segments.Length == 3 && segments[0] == "vi" && _catalogue.Find(segments[1]) != null)
                    Send(context, "image/jpeg", _thumbnails.GetOrAdd(segments[1], id => Thumbnail(_catalogue.Find(id))));
                else if (segments.Length == 3 && segments[0] == "media" && _catalogue.Find(segments[1]) != null && int.TryParse(segments[2], out int index) && index < _catalogue.Find(segments[1]).Sources.Count)
                    SendFile(context, _catalogue.Find(segments[1]).Sources[index]);
                else if (path == "/ws/2/release")
                    Send(context, "application/json", Encoding.UTF8.GetBytes(ReleaseSearch(query["query"])));
                else if (segments.Length == 4 && segments[2] == "release" && Release(segments[3]).Any())
                    Send(context, "application/json", Encoding.UTF8.GetBytes(ReleaseTracks(segments[3])));
                else if (segments.Length == 3 && segments[0] == "release" && Release(segments[1]).Any())
                    Send(context, "image/jpeg", _thumbnails.GetOrAdd(Release(segments[1]).First().Id, id => Thumbnail(_catalogue.Find(id))));
                else if (path == "/search")
                    Send(context, "application/json", Encoding.UTF8.GetBytes(VevoSearch(query["q"], int.TryParse(query["videosLimit"], out int limit) ? limit : 20)));
                else
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // The client went away or the request was malformed.
                try { context.Response.Abort(); } catch (Exception) { }
            }
        }

        private static string Encode(string text) => WebUtility.HtmlEncode(text ?? string.Empty);

        private string ResultsPage(string searchQuery, int page)
        {
            List<CatalogueEntry> found = _catalogue.Search(searchQuery);
            int pages = Math.Max(1, (found.Count + PageSize - 1) / PageSize);
            var html = new StringBuilder("<!DOCTYPE html><html><head><title>" + Encode(searchQuery) + "</title></head><body><ol>");
            foreach (CatalogueEntry entry in found.Skip((page - 1) * PageSize).Take(PageSize))
            {
                html.Append("<li><div class=\"yt-lockup yt-lockup-video\">")
                    .Append($"<h3 class=\"yt-lockup-title\"><a href=\"/watch?v={entry.Id}\" title=\"{Encode(entry.Name)}\">{Encode(entry.Name)}</a></h3>")
                    .Append($"<span class=\"video-time\">{entry.DurationText}</span>")
                    .Append("</div></li>");
            }
            html.Append("</ol><div class=\"search-pager\">");
            for (int number = 1; number <= pages && pages > 1; number++)
            {
                html.Append($"<a data-page=\"{number}\" href=\"/results?search_query={HttpUtility.UrlEncode(searchQuery)}&amp;page={number}\">{number}</a>");
            }
            return html.Append("</div></body></html>").ToString();
        }

        private string PlaylistPage(string listId)
        {
            var html = new StringBuilder("<!DOCTYPE html><html><head><title>Playlist</title></head><body>");
            int index = 1;
            foreach (CatalogueEntry entry in _catalogue.Entries.Where(e => e.Playlist != null && Catalogue.PlaylistIdOf(e.Playlist) == listId))
            {
                html.Append($"<div class=\"pl-video yt-uix-tile\" data-title=\"{Encode(entry.Name)}\">")
                    .Append($"<a href=\"/watch?v={entry.Id}&amp;list={listId}&amp;index={index++}\">{Encode(entry.Name)}</a>")
                    .Append($"<div class=\"timestamp\"><span>{entry.DurationText}</span></div></div>");
            }
            return html.Append("</body></html>").ToString();
        }

        /// <summary>
        /// One HTML5 media element holding every source of the video, each with its type, codecs
        /// and picture size; a sound-only video is an audio element.
        /// </summary>
        private string WatchPage(CatalogueEntry entry)
        {
            string tag = entry.Sources.Any(source => source.HasVideo) ? "video" : "audio";
            var html = new StringBuilder($"<!DOCTYPE html><html><head><title>{Encode(entry.Name)}</title></head><body>")
                .Append($"<{tag} controls poster=\"/vi/{entry.Id}/mqdefault.jpg\">");
            for (int index = 0; index < entry.Sources.Count; index++)
            {
                Source source = entry.Sources[index];
                string size = source.HasVideo ? $" width=\"{source.Width}\" height=\"{source.Height}\"" : string.Empty;
                html.Append($"<source src=\"/media/{entry.Id}/{index}\" type='{source.MimeType}; codecs=\"{source.Codecs}\"'{size}>");
            }
            return html.Append($"</{tag}></body></html>").ToString();
        }

        private string VevoSearch(string text, int limit)
        {
            // The isrc field carries the catalogue's 11-character id, not a 12-character ISRC like
            // those that name Vevo's videos.
            var videos = new JArray(_catalogue.Search(text).Take(limit).Select(entry => new JObject
            {
                ["isrc"] = entry.Id,
                ["title"] = entry.Title,
                ["artists"] = new JArray(string.IsNullOrEmpty(entry.Artist) ? new JObject[0] : new[] { new JObject { ["name"] = entry.Artist } }),
                ["duration"] = (int)Math.Round(entry.Duration),
                ["thumbnailUrl"] = $"{BaseUrl}/vi/{entry.Id}/mqdefault.jpg"
            }));
            return new JObject { ["videos"] = videos }.ToString();
        }

        // The album service: each playlist is a release of the artist of its first video.
        private List<CatalogueEntry> Release(string releaseId)
        {
            return _catalogue.Entries.Where(e => e.Playlist != null && Catalogue.PlaylistIdOf(e.Playlist) == releaseId).ToList();
        }

        private static JArray ArtistCredit(string artist) => new JArray(new JObject { ["name"] = artist });

        /// <summary>
        /// MusicBrainz reads a release query in Lucene syntax, with fields and operators. Here each
        /// space- or '+'-separated word, field names included, must occur in the playlist name or
        /// its first video's artist.
        /// </summary>
        private string ReleaseSearch(string text)
        {
            var releases = _catalogue.Entries.Where(e => e.Playlist != null).GroupBy(e => e.Playlist)
                .Where(release => Catalogue.Matches(release.Key + " " + release.First().Artist, text))
                .Select(release => new JObject
                {
                    ["id"] = Catalogue.PlaylistIdOf(release.Key),
                    ["title"] = release.Key,
                    ["artist-credit"] = ArtistCredit(release.First().Artist)
                });
            return new JObject { ["releases"] = new JArray(releases) }.ToString();
        }

        /// <summary>
        /// Media and tracks are always included, whatever inc parameter is given; the MusicBrainz
        /// lookup lists tracks only when inc=recordings is asked for.
        /// </summary>
        private string ReleaseTracks(string releaseId)
        {
            var tracks = Release(releaseId).Select(entry => new JObject
            {
                ["title"] = entry.Title,
                ["artist-credit"] = ArtistCredit(entry.Artist)
            });
            return new JObject { ["media"] = new JArray(new JObject { ["tracks"] = new JArray(tracks) }) }.ToString();
        }

        /// <summary>The video's first frame, or a blank picture for sound only, made with ffmpeg.</summary>
        private static byte[] Thumbnail(CatalogueEntry entry)
        {
            Source video = entry.Sources.FirstOrDefault(source => source.HasVideo);
            string input = video != null ? $"-i \"{video.File}\"" : "-f lavfi -i color=c=gray:s=320x180";
            var process = Process.Start(new ProcessStartInfo("ffmpeg", $"-v error {input} -frames:v 1 -s 320x180 -f mjpeg pipe:1")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            var image = new MemoryStream();
            process.StandardOutput.BaseStream.CopyTo(image);
            process.WaitForExit();
            return image.ToArray();
        }

        private static void Html(HttpListenerContext context, string html)
        {
            Send(context, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(html));
        }

        private static void Send(HttpListenerContext context, string contentType, byte[] body)
        {
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>The media file, or the byte range asked for ("bytes=a-" or "bytes=a-b").</summary>
        private void SendFile(HttpListenerContext context, Source source)
        {
            using (var file = File.OpenRead(source.File))
            {
                long start = 0, end = file.Length - 1;
                string range = context.Request.Headers["Range"];
                // Only "bytes=a-" and "bytes=a-b" are read. A suffix range such as "bytes=-500" or
                // a list of ranges fails to parse, and the response is aborted; an HTTP server
                // following RFC 7233 answers with the last bytes or with each range.
                if (range != null && range.StartsWith("bytes="))
                {
                    string[] bounds = range.Substring(6).Split('-');
                    start = long.Parse(bounds[0]);
                    if (bounds.Length > 1 && bounds[1].Length > 0)
                        end = Math.Min(end, long.Parse(bounds[1]));
                    context.Response.StatusCode = 206;
                    context.Response.Headers["Content-Range"] = $"bytes {start}-{end}/{file.Length}";
                }
                context.Response.ContentType = source.MimeType;
                context.Response.Headers["Accept-Ranges"] = "bytes";
                context.Response.ContentLength64 = end - start + 1;
                file.Position = start;
                int rate = BytesPerSecond;
                var buffer = new byte[rate > 0 ? Math.Max(1, rate / 10) : 64 * 1024];
                long left = end - start + 1;
                int read;
                while (left > 0 && (read = file.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
                {
                    context.Response.OutputStream.Write(buffer, 0, read);
                    left -= read;
                    if (rate > 0)
                        System.Threading.Thread.Sleep(read * 1000 / rate);
                }
                context.Response.Close();
            }
        }
    }
}
