/*
 * Normalises a file in two ffmpeg runs. The first run gets only an input, and its stderr header
 * yields the sample rate, an optional bitrate and the duration. The second run applies loudnorm
 * with that rate and bitrate into a temp file beside the original, and its progress lines drive
 * status.Progress. The temp file replaces the original only when the second run exits with 0, and
 * it is deleted afterwards whenever it exists.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AbNormalize.ViewModel.Vo;

namespace AbNormalize
{
	/// <summary>
	/// Normalises the loudness of an audio file in place with ffmpeg's loudnorm filter. The file
	/// keeps its name, container and sample rate; progress and outcome go to the given StatusVo.
	/// </summary>
	public static class Api
	{
		private const string FfmpegPath = "ffmpeg";

		/// <summary>
		/// Example: "Duration: 00:03:25.50" gives 0*3600 + 3*60 + 25.50 = 205.5 seconds; hours and
		/// minutes must be whole numbers.
		/// </summary>
		private static readonly Regex DurationRegex = new Regex(@"Duration: (\d+):(\d+):(\d+(?:\.\d+)?)");
		/// <summary>
		/// Group 1 is the first audio stream's sample rate and group 2 its bitrate when listed;
		/// "Audio: mp3, 44100 Hz, stereo, 192 kb/s" gives 44100 and 192.
		/// </summary>
		private static readonly Regex AudioStreamRegex = new Regex(@"Stream #.*Audio: [^\r\n]*?(\d+) Hz(?:[^\r\n]*?(\d+) kb/s)?");
		private static readonly Regex OutTimeRegex = new Regex(@"out_time_ms=(\d+)");

		public static async Task NormalizeFile(StatusVo status, string filePath)
		{
			status.FilePath = filePath;
			status.Progress = 0;
			string tempFile = null;
			try
			{
				if (!File.Exists(filePath))
				{
					throw new FileNotFoundException("File to normalize not found", filePath);
				}

				// ffmpeg without an output only prints the input's header: duration, rate and bitrate.
				string header = (await RunFfmpeg($"-hide_banner -i \"{filePath}\"", null)).Item2;
				// Only the stderr text is used here, and the exit code of this probe run is not
				// checked.
				Match audio = AudioStreamRegex.Match(header);
				if (!audio.Success)
				{
					throw new InvalidOperationException("No audio stream in " + filePath);
				}
				Match duration = DurationRegex.Match(header);
				double totalSeconds = duration.Success
					? int.Parse(duration.Groups[1].Value) * 3600 + int.Parse(duration.Groups[2].Value) * 60 + double.Parse(duration.Groups[3].Value, CultureInfo.InvariantCulture)
					: 0;
				// A found 192 adds " -b:a 192k"; with no bitrate listed the encoder's default
				// applies.
				string bitrate = audio.Groups[2].Success ? $" -b:a {audio.Groups[2].Value}k" : string.Empty;

				string fullPath = Path.GetFullPath(filePath);
				// The temp file keeps the folder and extension, so ffmpeg picks the same
				// container: "song.mp3" becomes "song.normalizing.mp3".
				tempFile = Path.Combine(Path.GetDirectoryName(fullPath), Path.GetFileNameWithoutExtension(fullPath) + ".normalizing" + Path.GetExtension(fullPath));
				// -y overwrites a leftover temp file; -progress pipe:1 sends key=value lines to
				// stdout, and the callback handles them on a background thread.
				var result = await RunFfmpeg($"-hide_banner -nostats -y -i \"{filePath}\" -af loudnorm -ar {audio.Groups[1].Value}{bitrate} -c:v copy -progress pipe:1 \"{tempFile}\"",
					line =>
					{
						Match time = OutTimeRegex.Match(line);
						if (time.Success && totalSeconds > 0)
						{
							// Example: 102750000 / 1e6 = 102.75 s of 205.5 s gives 50. The cap at
							// 99 keeps 100 for after the copy, and without a duration progress
							// stays 0.
							status.Progress = Math.Min(99, long.Parse(time.Groups[1].Value) / 1e6 / totalSeconds * 100);
						}
					});
				if (result.Item1 != 0)
				{
					throw new InvalidOperationException("ffmpeg failed: " + result.Item2);
				}

				// The original is only overwritten here, after a successful run, so any earlier
				// failure leaves it as it was.
				File.Copy(tempFile, filePath, true);
				status.Progress = 100;
				status.Completed = true;
			}
			catch (Exception)
			{
				// Every failure ends here, whether a missing file, no audio stream, a parse error
				// or an ffmpeg error; Progress keeps its last value.
				status.Error = true;
			}
			finally
			{
				if (tempFile != null && File.Exists(tempFile))
				{
					File.Delete(tempFile);
				}
			}
		}

		/// <summary>Runs ffmpeg; returns its exit code and what it wrote to stderr.</summary>
		private static Task<Tuple<int, string>> RunFfmpeg(string arguments, Action<string> onOutputLine)
		{
			var process = new Process
			{
				StartInfo = new ProcessStartInfo(FfmpegPath, arguments)
				{
					UseShellExecute = false,
					CreateNoWindow = true,
					RedirectStandardOutput = true,
					RedirectStandardError = true
				}
			};
			var errors = new StringBuilder();
			process.OutputDataReceived += (sender, e) => { if (e.Data != null) onOutputLine?.Invoke(e.Data); };
			// This handler runs on pool threads while the result is read on another thread, hence
			// the lock.
			process.ErrorDataReceived += (sender, e) => { if (e.Data != null) lock (errors) errors.AppendLine(e.Data); };
			process.Start();
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			return Task.Run(() =>
			{
				// The parameterless wait also waits for the asynchronous readers to reach the end
				// of their streams, so errors is complete when it is read.
				process.WaitForExit();
				int exitCode = process.ExitCode;
				process.Dispose();
				lock (errors) return Tuple.Create(exitCode, errors.ToString());
			});
		}
	}
}
