/*
 * Holds an audio format, Mp3 unless set, and asks CodecInfo for its file extension.
 */
using YouTubeSongDownloader.Model.Ffmpeg;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    public class AudioFormatValueObject
    {
        public CodecInfo.AudioFormatType Format { get; set; } = CodecInfo.AudioFormatType.Mp3;

        public string FileExtension => CodecInfo.GetAudioExtension(Format);
    }
}
