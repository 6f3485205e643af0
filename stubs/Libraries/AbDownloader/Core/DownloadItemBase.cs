// Part of the AbDownloader stand-in (the maker's download library, not available): the running,
// stopping and reporting every single download shares.
using System;
using System.Threading;
using System.Threading.Tasks;
using AbDownloader.Data;

namespace AbDownloader.Core
{
    public abstract class DownloadItemBase : IDownloadItem
    {
        private readonly object _lock = new object();
        private CancellationTokenSource _cancellation;
        private Task _running = Task.FromResult(true);

        public event DownloadStoppedEventHandler Stopped;

        public DownloadItemState State { get; } = new DownloadItemState();

        public DownloadItemData DownloadData { get; protected set; }

        public void DownloadAsync()
        {
            lock (_lock)
            {
                if (State.State == DownloadState.Downloading || State.State == DownloadState.Completed)
                    return;
                State.State = DownloadState.Downloading;
                _cancellation = new CancellationTokenSource();
                CancellationToken token = _cancellation.Token;
                _running = Task.Run(() => Run(token));
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                _cancellation?.Cancel();
            }
        }

        public void StopAndWait(int milliseconds)
        {
            Stop();
            _running.Wait(milliseconds);
        }

        /// <summary>Does the transfer; whatever it throws after Stop counts as stopped.</summary>
        protected abstract void Download(CancellationToken token);

        private void Run(CancellationToken token)
        {
            try
            {
                Download(token);
                Report(DownloadState.Finished, null);
            }
            catch (Exception) when (token.IsCancellationRequested)
            {
                Report(DownloadState.Stopped, null);
            }
            catch (Exception e)
            {
                Report(DownloadState.Error, e);
            }
        }

        private void Report(DownloadState state, Exception error)
        {
            State.Report(this, Stopped, state, error);
        }
    }
}
