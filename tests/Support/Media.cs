using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Tests.Support
{
    /// <summary>Makes test media with the real ffmpeg in a temp folder and measures them.</summary>
    public static class Media
    {
        public static string NewTempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Runs ffmpeg and returns what it wrote to stderr; throws on a non-zero exit.</summary>
        public static string Ffmpeg(string arguments)
        {
            return Run("ffmpeg", "-hide_banner -y " + arguments);
        }

        /// <summary>Runs a program and returns what it wrote to stderr; throws on a non-zero exit.</summary>
        public static string Run(string program, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            }))
            {
                process.StandardOutput.ReadToEndAsync();
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException(program + " " + arguments + " failed: " + errors);
                }
                return errors;
            }
        }

        /// <summary>A sine tone of the given length and volume factor.</summary>
        public static string Tone(string file, double seconds, double volume = 1.0, int frequency = 440)
        {
            Ffmpeg($"-f lavfi -i sine=frequency={frequency}:duration={seconds.ToString(CultureInfo.InvariantCulture)} -af volume={volume.ToString(CultureInfo.InvariantCulture)} \"{file}\"");
            return file;
        }

        /// <summary>A test pattern with a tone; video or audio may be left out.</summary>
        public static string Clip(string file, int width = 160, int height = 120, bool video = true, bool audio = true, double seconds = 1)
        {
            string length = seconds.ToString(CultureInfo.InvariantCulture);
            string inputs = (video ? $"-f lavfi -i testsrc=duration={length}:size={width}x{height}:rate=10 " : string.Empty)
                + (audio ? $"-f lavfi -i sine=duration={length} " : string.Empty);
            string codecs = (video ? (file.EndsWith(".webm") ? "-c:v libvpx " : "-c:v libx264 -pix_fmt yuv420p ") : string.Empty) + (audio ? (file.EndsWith(".mp3") ? "-c:a libmp3lame " : "-c:a aac ") : string.Empty);
            Ffmpeg($"{inputs}{codecs}-shortest \"{file}\"");
            return file;
        }

        public static double MeanVolume(string file)
        {
            string output = Ffmpeg($"-i \"{file}\" -af volumedetect -f null -");
            return double.Parse(Regex.Match(output, @"mean_volume: (-?[\d.]+) dB").Groups[1].Value, CultureInfo.InvariantCulture);
        }
    }
}
