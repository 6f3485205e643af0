// Part of the AbDownloader stand-in (the maker's download library, not available): a group of
// downloads. Once started, it also starts what is added later; it finishes when all its items have,
// and fails when one fails.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using AbDownloader.Data;

namespace AbDownloader.Core
{
    public class DownloadManager : IDownloadItem
    {
        private readonly object _lock = new object();
        private readonly object _reportLock = new object();
        private bool _running;

        public DownloadManager()
        {
            DownloadData = new DownloadItemData();
            DownloadItems.CollectionChanged += OnItemsChanged;
        }

        public event DownloadStoppedEventHandler Stopped;

        public ObservableCollection<IDownloadItem> DownloadItems { get; } = new ObservableCollection<IDownloadItem>();

        public DownloadItemState State { get; } = new DownloadItemState();

        public DownloadItemData DownloadData { get; set; }

        public void DownloadAsync()
        {
            lock (_lock)
            {
                _running = true;
                State.State = DownloadState.Downloading;
            }
            foreach (IDownloadItem item in Items())
            {
                item.DownloadAsync();
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                _running = false;
            }
            foreach (IDownloadItem item in Items())
            {
                item.Stop();
            }
        }

        public void StopAndWait(int milliseconds)
        {
            lock (_lock)
            {
                _running = false;
            }
            foreach (IDownloadItem item in Items())
            {
                item.StopAndWait(milliseconds);
            }
        }

        private IDownloadItem[] Items()
        {
            lock (_lock)
            {
                return DownloadItems.ToArray();
            }
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (IDownloadItem item in e.OldItems?.Cast<IDownloadItem>() ?? Enumerable.Empty<IDownloadItem>())
            {
                item.Stopped -= OnItemStopped;
            }
            foreach (IDownloadItem item in e.NewItems?.Cast<IDownloadItem>() ?? Enumerable.Empty<IDownloadItem>())
            {
                item.Stopped += OnItemStopped;
                if (_running)
                {
                    State.State = DownloadState.Downloading;
                    item.DownloadAsync();
                }
            }
        }

        private void OnItemStopped(IDownloadItem sender, EventArgs e)
        {
            lock (_reportLock)
            {
                // Items finishing at the same moment report the group's end once.
                if (State.State == DownloadState.Completed)
                    return;
                IDownloadItem[] items = Items();
                if (sender.State.State == DownloadState.Error)
                {
                    Report(DownloadState.Error, sender.State.LastError);
                }
                else if (items.All(item => item == sender || item.State.State == DownloadState.Completed || item.State.State == DownloadState.Finished))
                {
                    Report(DownloadState.Finished, null);
                }
                else if (items.All(item => item.State.State != DownloadState.Downloading))
                {
                    Report(DownloadState.Stopped, null);
                }
            }
        }

        private void Report(DownloadState state, Exception error)
        {
            State.Report(this, Stopped, state, error);
        }
    }
}
