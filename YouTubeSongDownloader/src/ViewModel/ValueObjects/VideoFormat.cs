namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    /// <summary>
    /// Specifies the file format of output video.
    /// </summary>
    public enum VideoFormat
    {
        /// <summary>
        /// Explicit values fix each member's number; renumbering changes stored or converted
        /// values.
        /// </summary>
        Mp4 = 0,

        Avi = 1,

        Mkv = 2,
    }
}
