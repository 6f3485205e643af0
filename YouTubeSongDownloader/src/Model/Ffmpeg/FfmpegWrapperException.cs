using System;

namespace YouTubeSongDownloader.Model.Ffmpeg
{
    public class FfmpegWrapperException : Exception
    {
        public FfmpegWrapperException(FfmpegError error, string message) : base(message)
        {
            Error = error;
        }

        public FfmpegError Error { get; }
    }
}
