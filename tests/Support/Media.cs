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
            using (var process = Process.Start(new ProcessStartInfo("ffmpeg", "-hide_banner -y " + arguments)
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
                    throw new InvalidOperationException("ffmpeg " + arguments + " failed: " + errors);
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

        public static double MeanVolume(string file)
        {
            string output = Ffmpeg($"-i \"{file}\" -af volumedetect -f null -");
            return double.Parse(Regex.Match(output, @"mean_volume: (-?[\d.]+) dB").Groups[1].Value, CultureInfo.InvariantCulture);
        }
    }
}
