/*
 * Holds a video format, Mp4 unless set, and names its file extension after the format through the
 * static helper, e.g. Mp4 gives mp4.
 */
using YouTubeSongDownloader.Model.Ffmpeg;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    public class VideoFormatValueObject
    {
        public CodecInfo.VideoFormatType Format { get; set; } = CodecInfo.VideoFormatType.Mp4;

        public string FileExtension => GetFileExtension(Format);

        /// <summary>The extension without its dot; empty for Unknown.</summary>
        public static string GetFileExtension(CodecInfo.VideoFormatType format)
        {
            // Lowercasing uses the invariant culture, so the result is the same under any UI
            // language.
            return format == CodecInfo.VideoFormatType.Unknown ? string.Empty : format.ToString().ToLowerInvariant();
        }
    }
}
