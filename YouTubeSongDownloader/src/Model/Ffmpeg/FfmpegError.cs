/*
 * Lists the kinds of ffmpeg failure the program tells apart. Unknown is 0, which makes it the
 * default value.
 */
namespace YouTubeSongDownloader.Model.Ffmpeg
{
    public enum FfmpegError
    {
        Unknown = 0,
        NoNeededStreamDataInInputFile,
        CodecNotSupportedInContainer,
        FileNotFound,
        UseAAC_ADTSTOASCArgument,
        ConversionFailed,
        UnableToDetermineAACSamplerate,
        NotEnoughSpace
    }
}
