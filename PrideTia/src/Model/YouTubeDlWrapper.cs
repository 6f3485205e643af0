using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using AlbeLix.Helper;
using Newtonsoft.Json.Linq;
using PrideTia.Model.DataTransferObjects;

namespace PrideTia.Model
{
    /// <summary>
    /// Runs the youtube-dl program (or the compatible yt-dlp) and maps its JSON into a Result. One
    /// instance runs one process at a time.
    /// </summary>
    public class YouTubeDlWrapper
    {
        /// <summary>
        /// Spelled as youtube-dl names its extractors, which ParseResult stores unchanged.
        /// </summary>
        public const string ExtractorYouTube = "youtube";
        public const string ExtractorVevo = "vevo";

        /// <summary>The youtube-dl program; by default the one beside the application.</summary>
        public static string ProgramPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "youtube-dl.exe");

        // youtube-dl's messages for a link that holds no video it can give.
        private static readonly string[] NoSuitableVideoMessages = { "Unsupported URL", "No video formats found", "is not a valid URL", "Video unavailable" };

        /// <summary>
        /// Guards only _process, so Stop on another thread sees a process either started or already
        /// cleared.
        /// </summary>
        private readonly object _lock = new object();
        private Process _process;
        /// <summary>
        /// Each run overwrites this, including runs whose stderr is empty.
        /// </summary>
        private string _errorString = string.Empty;

        public enum YoutubeDlError
        {
            YouTubeDlNotFound,
            NoSuitableVideoFound,
            Other
        }

        public class FormatFilterOptions
        {
            /// <summary>0 means no preference.</summary>
            public int PreferredHeight { get; set; }
            public string PreferredAudioFormat { get; set; }
            public string PreferredVideoFormat { get; set; }
        }

        /// <summary>
        /// The full result for a video page. Throws YoutubeDlException when the program is missing,
        /// the page holds no video, or youtube-dl fails otherwise.
        /// </summary>
        public Result GetResultsForUrl(string url, FormatFilterOptions options = null)
        {
            // -J prints one JSON object for the page. --no-playlist keeps a video link that names
            // a playlist from expanding into the list. --no-warnings keeps warnings out of stderr.
            var run = Run($"-J --no-playlist --no-warnings \"{InternetHelper.PointAtStandIn(url)}\"");
            if (run.Item1 != 0)
            {
                // Matched as substrings of stderr, so "ERROR: Unsupported URL: ..." gives
                // NoSuitableVideoFound. Any other text gives Other.
                bool noVideo = NoSuitableVideoMessages.Any(message => _errorString.Contains(message));
                throw new YoutubeDlException(noVideo ? YoutubeDlError.NoSuitableVideoFound : YoutubeDlError.Other, _errorString);
            }

            // WebpageUrl keeps the URL as given, not the one passed to the program.
            Result result = ParseResult(JObject.Parse(run.Item2), url, options ?? new FormatFilterOptions());
            // A page that parsed but offers no format counts as having no video.
            if (result.Formats.Count == 0)
            {
                throw new YoutubeDlException(YoutubeDlError.NoSuitableVideoFound, "No formats for " + url);
            }
            return result;
        }

        public void Stop()
        {
            lock (_lock)
            {
                try
                {
                    // A killed run returns from Run with a nonzero exit code, which
                    // GetResultsForUrl turns into a YoutubeDlException.
                    if (_process != null && !_process.HasExited)
                    {
                        _process.Kill();
                    }
                }
                catch (InvalidOperationException)
                {
                    // It ended on its own in between.
                }
            }
        }

        /// <summary>What youtube-dl last wrote to stderr.</summary>
        public string GetErrorString()
        {
            // Read without the lock, so this is whatever the last finished run left.
            return _errorString;
        }

        public void UpdateIfNewerVersionExists()
        {
            // The exit code and output are ignored, so a failed update goes unnoticed. A missing
            // program still throws from Run.
            Run("-U");
        }

        public static void RemoveCache()
        {
            // A fresh instance, so no other instance's Stop can end this run.
            new YouTubeDlWrapper().Run("--rm-cache-dir");
        }

        /// <summary>The file extension for this format's audio track on its own.</summary>
        public static string GetAudioExtension(Format format)
        {
            // A null format or codec, or any codec not listed, gives "mp3". For example,
            // "mp4a.40.2" gives "m4a".
            string codec = (format?.AudioCodec ?? string.Empty).ToLowerInvariant();
            if (codec.StartsWith("mp4a") || codec.StartsWith("aac"))
                return "m4a";
            if (codec.StartsWith("opus"))
                return "opus";
            if (codec.StartsWith("vorbis"))
                return "ogg";
            return "mp3";
        }

        private Tuple<int, string> Run(string arguments)
        {
            var startInfo = new ProcessStartInfo(ProgramPath, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
                StandardErrorEncoding = Encoding.UTF8
            };
            // Makes the Python program write UTF-8, matching the decoding set above, so non-ASCII
            // titles survive.
            startInfo.EnvironmentVariables["PYTHONIOENCODING"] = "utf-8";
            var process = new Process { StartInfo = startInfo };
            try
            {
                process.Start();
            }
            catch (Exception e) when (e is Win32Exception || e is FileNotFoundException)
            {
                // The message is kept in _errorString too, so GetErrorString explains the failure.
                _errorString = e.Message;
                throw new YoutubeDlException(YoutubeDlError.YouTubeDlNotFound, e.Message);
            }

            // Registered only once the start succeeded, so Stop never touches an unstarted
            // process.
            lock (_lock)
            {
                _process = process;
            }
            // stderr is drained while stdout is read. Reading one after the other could stall once
            // the program fills the other pipe.
            var errors = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            _errorString = errors.Result;
            lock (_lock)
            {
                // Cleared before Dispose, so Stop never sees a disposed process.
                _process = null;
            }
            // The exit code must be read before Dispose.
            int exitCode = process.ExitCode;
            process.Dispose();
            return Tuple.Create(exitCode, output);
        }

        private static Result ParseResult(JObject json, string url, FormatFilterOptions options)
        {
            var result = new Result
            {
                Extractor = (string)json["extractor"],
                Title = (string)json["title"],
                Duration = FormatDuration(json["duration"]),
                WebpageUrl = url,
                IsShallow = false
            };

            // The single "thumbnail" is preferred. Otherwise the url of the last entry in
            // "thumbnails" is used.
            string thumbnail = (string)json["thumbnail"] ?? (string)json["thumbnails"]?.LastOrDefault()?["url"];
            if (thumbnail != null)
            {
                result.Thumbnails.Add(thumbnail);
            }

            // A video with a single source has no format list; the video itself is that format.
            IEnumerable<JToken> formats = json["formats"] as JArray ?? (json["url"] != null ? new JArray(json) : new JArray());
            foreach (JToken format in formats)
            {
                // A missing codec name becomes empty.
                string videoCodec = (string)format["vcodec"] ?? string.Empty;
                string audioCodec = (string)format["acodec"] ?? string.Empty;
                result.Formats.Add(new Format
                {
                    Url = (string)format["url"],
                    Extension = (string)format["ext"],
                    ContainerFormat = (string)format["container"] ?? (string)format["ext"],
                    VideoCodec = videoCodec,
                    AudioCodec = audioCodec,
                    // A source whose video codec is not named has a picture where it has a size.
                    HasVideoTrack = videoCodec.Length > 0 ? videoCodec != "none" : format["height"]?.Type == JTokenType.Integer,
                    HasAudioTrack = audioCodec != "none",
                    VideoWidth = Number(format["width"]),
                    VideoHeight = Number(format["height"]),
                    VideoBitRate = Number(format["vbr"]),
                    AudioBitRate = Number(format["abr"]),
                    BitRate = Number(format["tbr"]),
                    FramesPerSeconds = Number(format["fps"]),
                    AudioSamplingRate = Number(format["asr"])
                });
            }

            // Stores indexes into Formats, so it must come after the list is complete.
            SetBestFormats(result, options);
            return result;
        }

        /// <summary>
        /// Video: the preferred height if any format has it, else the highest; then the preferred
        /// extension, then the bitrate. Audio: audio-only formats, the preferred extension first,
        /// then the bitrate. The smallest video with audio serves where no audio-only format exists.
        /// </summary>
        private static void SetBestFormats(Result result, FormatFilterOptions options)
        {
            List<Format> formats = result.Formats;
            // The preferred height filters only when some candidate has it. With 720 preferred,
            // formats at 1080, 720 and 480 keep the 720 ones, while 1080 and 480 alone give 1080.
            Func<IEnumerable<Format>, Format> bestVideo = candidates =>
            {
                var list = candidates.ToList();
                if (options.PreferredHeight != 0 && list.Any(f => Integer(f.VideoHeight) == options.PreferredHeight))
                {
                    list = list.Where(f => Integer(f.VideoHeight) == options.PreferredHeight).ToList();
                }
                // On equal height the preferred extension wins, since true sorts above false.
                // After that, the larger of vbr and tbr decides.
                return list.OrderByDescending(f => Integer(f.VideoHeight))
                    .ThenByDescending(f => f.Extension == options.PreferredVideoFormat)
                    .ThenByDescending(f => Math.Max(Integer(f.VideoBitRate), Integer(f.BitRate)))
                    .FirstOrDefault();
            };

            // IndexOf of the null from an empty candidate list gives -1, meaning "no such format".
            result.BestVideoFormat = formats.IndexOf(bestVideo(formats.Where(f => f.HasVideoTrack)));
            result.BestVideoFormatWithAudio = formats.IndexOf(bestVideo(formats.Where(f => f.HasVideoTrack && f.HasAudioTrack)));
            // Audio-only formats: the preferred extension first, then the larger of abr and tbr.
            result.BestAudioFormat = formats.IndexOf(formats.Where(f => f.HasAudioTrack && !f.HasVideoTrack)
                .OrderByDescending(f => f.Extension == options.PreferredAudioFormat)
                .ThenByDescending(f => Math.Max(Integer(f.AudioBitRate), Integer(f.BitRate)))
                .FirstOrDefault());
            // The lowest video height first, then the highest audio bitrate. Used where no
            // audio-only format exists.
            result.BestAudioFormatWithSmallestVideo = formats.IndexOf(formats.Where(f => f.HasAudioTrack && f.HasVideoTrack)
                .OrderBy(f => Integer(f.VideoHeight))
                .ThenByDescending(f => Integer(f.AudioBitRate))
                .FirstOrDefault());
        }

        /// <summary>
        /// Empty or non-numeric text gives 0, so formats without a value sort last in descending
        /// order.
        /// </summary>
        private static int Integer(string text)
        {
            int value;
            return int.TryParse(text, out value) ? value : 0;
        }

        /// <summary>Whole numbers as text, empty where youtube-dl gave none.</summary>
        private static string Number(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
                return string.Empty;
            // Floats are rounded, so 29.97 fps gives "30". Other token types keep their text.
            if (token.Type == JTokenType.Float)
                return ((int)Math.Round((double)token)).ToString(CultureInfo.InvariantCulture);
            return token.ToString();
        }

        internal static string FormatDuration(JToken seconds)
        {
            if (seconds == null || seconds.Type == JTokenType.Null)
                return string.Empty;
            // Rounded to whole seconds: 212.6 gives "3:33", and 3725 gives "1:02:05".
            TimeSpan duration = TimeSpan.FromSeconds(Math.Round((double)seconds));
            return duration.TotalHours >= 1 ? duration.ToString(@"h\:mm\:ss") : duration.ToString(@"m\:ss");
        }
    }
}
