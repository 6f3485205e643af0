// Part of the video-site stand-in: reads a catalogue folder. Each media file is a video titled by
// its file name ("Artist - Title"); files "Name.tag.ext" (for example Name.video.mp4 and
// Name.audio.m4a) are the sources of one video; each subfolder is a playlist of the videos in it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace VideoSites
{
    public class Source
    {
        public string File;
        public string MimeType;
        public string Codecs;
        public int Width;
        public int Height;
        public bool HasVideo;
    }

    public class CatalogueEntry
    {
        public string Id;
        public string Name;
        public string Artist;
        public string Title;
        public double Duration;
        public string Playlist;
        public List<Source> Sources = new List<Source>();

        /// <summary>
        /// The m\:ss format shows only the minutes part of the hour, so a 61-minute video reads
        /// "1:00", where YouTube shows "1:01:00".
        /// </summary>
        public string DurationText => TimeSpan.FromSeconds(Math.Round(Duration)).ToString(@"m\:ss");
    }

    public class Catalogue
    {
        private static readonly string[] MediaExtensions = { ".mp4", ".m4a", ".m4v", ".webm", ".mkv", ".mp3", ".ogg", ".opus" };

        public List<CatalogueEntry> Entries { get; } = new List<CatalogueEntry>();

        public Catalogue(string folder)
        {
            Read(folder, null);
            foreach (string playlist in Directory.GetDirectories(folder).OrderBy(p => p, StringComparer.Ordinal))
            {
                Read(playlist, Path.GetFileName(playlist));
            }
        }

        public static string IdOf(string text)
        {
            using (var md5 = MD5.Create())
            {
                return Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace('+', '-').Replace('/', '_').Substring(0, 11);
            }
        }

        public static string PlaylistIdOf(string playlist) => "PL" + IdOf(playlist);

        public CatalogueEntry Find(string id) => Entries.FirstOrDefault(entry => entry.Id == id);

        /// <summary>Entries whose name holds every word of the query, ignoring case.</summary>
        public List<CatalogueEntry> Search(string query)
        {
            return Entries.Where(entry => Matches(entry.Name, query)).ToList();
        }

        public static bool Matches(string text, string query)
        {
            string[] words = (query ?? string.Empty).Split(new[] { ' ', '+' }, StringSplitOptions.RemoveEmptyEntries);
            return words.All(word => text.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private void Read(string folder, string playlist)
        {
            var files = Directory.GetFiles(folder).Where(file => MediaExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()));
            foreach (var group in files.GroupBy(NameOf).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                int separator = group.Key.IndexOf(" - ", StringComparison.Ordinal);
                var entry = new CatalogueEntry
                {
                    Id = IdOf(group.Key),
                    Name = group.Key,
                    Artist = separator > 0 ? group.Key.Substring(0, separator) : string.Empty,
                    Title = separator > 0 ? group.Key.Substring(separator + 3) : group.Key,
                    Playlist = playlist
                };
                foreach (string file in group.OrderBy(f => f, StringComparer.Ordinal))
                {
                    entry.Sources.Add(Probe(file, entry));
                }
                Entries.Add(entry);
            }
        }

        // "Name.tag.ext" (a tag without spaces, such as video, audio or 480p) is a source of "Name".
        private static string NameOf(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            int dot = name.LastIndexOf('.');
            return dot > 0 && name.IndexOf(' ', dot) < 0 ? name.Substring(0, dot) : name;
        }

        /// <summary>Reads the file's streams with ffprobe: the codecs, picture size and duration.</summary>
        private static Source Probe(string file, CatalogueEntry entry)
        {
            var process = Process.Start(new ProcessStartInfo("ffprobe", $"-v error -show_entries stream=codec_type,codec_name,width,height:format=duration -of json \"{file}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            JObject probe = JObject.Parse(process.StandardOutput.ReadToEnd());
            process.WaitForExit();

            var streams = (probe["streams"] as JArray ?? new JArray()).Where(s => (string)s["codec_type"] == "video" || (string)s["codec_type"] == "audio").ToList();
            JToken video = streams.FirstOrDefault(s => (string)s["codec_type"] == "video");
            string extension = Path.GetExtension(file).TrimStart('.').ToLowerInvariant();
            entry.Duration = Math.Max(entry.Duration, double.Parse((string)probe["format"]?["duration"] ?? "0", CultureInfo.InvariantCulture));
            return new Source
            {
                File = file,
                HasVideo = video != null,
                Width = (int?)video?["width"] ?? 0,
                Height = (int?)video?["height"] ?? 0,
                MimeType = (video != null ? "video/" : "audio/") + MimeSubtype(extension),
                Codecs = string.Join(", ", streams.Select(s => CodecText((string)s["codec_name"])))
            };
        }

        private static string MimeSubtype(string extension)
        {
            switch (extension)
            {
                case "mp4": case "m4a": case "m4v": return "mp4";
                case "mp3": return "mpeg";
                case "ogg": case "opus": return "ogg";
                case "mkv": return "x-matroska";
                default: return extension;
            }
        }

        // The codec names browsers (and youtube-dl) read in a source's type.
        private static string CodecText(string codec)
        {
            switch (codec)
            {
                case "h264": return "avc1.4d401e";
                case "aac": return "mp4a.40.2";
                default: return codec;
            }
        }
    }
}
