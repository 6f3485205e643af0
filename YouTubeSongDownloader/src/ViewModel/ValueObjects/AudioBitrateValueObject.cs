/*
 * Holds one audio bitrate setting; a new instance starts at 192.
 */
namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    public class AudioBitrateValueObject
    {
        /// <summary>In kbit/s.</summary>
        public int Bitrate { get; set; } = 192;
    }
}
