using System;
using AbCommons.Helper;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    public class ErrorValueObject
    {
        public ErrorValueObject(ErrorValuePriority priority, ErrorValueReason reason)
        {
            Priority = priority;
            Reason = reason;
            Time = DateTime.Now;
        }

        public ErrorValuePriority Priority { get; }

        public ErrorValueReason Reason { get; }

        public DateTime Time { get; }

        public string Text => ViewHelper.GetLanguageResourceString("YouTubeSongDownloader.Error." + Reason);
    }
}
