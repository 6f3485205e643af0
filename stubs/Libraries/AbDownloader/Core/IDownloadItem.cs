// Stand-in for AbDownloader's download item contract (the maker's download library, not
// available). A successful download raises Stopped as Finished and then rests as Completed.
using System;
using AbDownloader.Data;

namespace AbDownloader.Core
{
    public enum DownloadState
    {
        Queued,
        Downloading,
        Stopped,
        Finished,
        Completed,
        Error
    }

    public class DownloadItemState
    {
        public DownloadState State { get; set; }
        public Exception LastError { get; set; }

        /// <summary>Sets the outcome and tells the listeners; a finished download then rests as Completed.</summary>
        internal void Report(IDownloadItem sender, DownloadStoppedEventHandler stopped, DownloadState state, Exception error)
        {
            State = state;
            LastError = error;
            stopped?.Invoke(sender, EventArgs.Empty);
            if (state == DownloadState.Finished)
            {
                State = DownloadState.Completed;
            }
        }
    }

    public delegate void DownloadStoppedEventHandler(IDownloadItem sender, EventArgs e);

    public interface IDownloadItem
    {
        /// <summary>Raised whenever the item stops: finished, stopped or failed.</summary>
        event DownloadStoppedEventHandler Stopped;

        DownloadItemState State { get; }

        DownloadItemData DownloadData { get; }

        /// <summary>Starts, or resumes where it stopped.</summary>
        void DownloadAsync();

        void Stop();

        void StopAndWait(int milliseconds);
    }
}
