using System;

namespace PrideTia.Model
{
    /// <summary>A youtube-dl run that gave no result, with the kind of failure.</summary>
    public class YoutubeDlException : Exception
    {
        public YoutubeDlException(YouTubeDlWrapper.YoutubeDlError error, string message) : base(message)
        {
            Error = error;
        }

        public YouTubeDlWrapper.YoutubeDlError Error { get; }
    }
}
