using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using GalteDex2.Helper;
using GalteDex2.Model;
using Meta.Vlc.Wpf;

namespace GalteDex2.ViewModel.ViewModels
{
    /// <summary>
    /// The library and what plays: LibraryPaths loads the items through MediaProviderHelper, and
    /// PlayCommand plays one through the given player and marks it playing.
    /// </summary>
    public class MediaViewModel : INotifyPropertyChanged
    {
        public VlcErrorHandlingHelper errorHelper = new VlcErrorHandlingHelper();

        private readonly VlcPlayer _player;
        private readonly MediaProviderHelper _mediaProvider = new MediaProviderHelper();
        private readonly ObservableCollection<MediaItem> _items = new ObservableCollection<MediaItem>();
        private List<string> _libraryPaths = new List<string>();
        private MediaItem _selectedMediaItem;
        private MediaItem _playingMediaItem;

        public MediaViewModel(VlcPlayer player)
        {
            _player = player;
            MediaItems = CollectionViewSource.GetDefaultView(_items);
            PlayCommand = new PlayMediaCommand(this);
            _mediaProvider.OnItemsLoaded += items =>
            {
                _items.Clear();
                foreach (MediaItem item in items)
                {
                    _items.Add(item);
                }
            };
        }

        public ICollectionView MediaItems { get; }

        public ICommand PlayCommand { get; }

        public bool IsPositionUpdateBlocked { get; set; }

        public List<string> LibraryPaths
        {
            get { return _libraryPaths; }
            set
            {
                _libraryPaths = value ?? new List<string>();
                _mediaProvider.GetMediaItemsAsync(_libraryPaths.ToArray());
                OnPropertyChanged(nameof(LibraryPaths));
            }
        }

        public MediaItem SelectedMediaItem
        {
            get { return _selectedMediaItem; }
            set { _selectedMediaItem = value; OnPropertyChanged(nameof(SelectedMediaItem)); }
        }

        public MediaItem PlayingMediaItem
        {
            get { return _playingMediaItem; }
            private set { _playingMediaItem = value; OnPropertyChanged(nameof(PlayingMediaItem)); }
        }

        private void Play(MediaItem item)
        {
            if (item == null)
            {
                return;
            }
            if (PlayingMediaItem != null)
            {
                PlayingMediaItem.IsPlaying = false;
            }
            _player.LoadMedia(item.Path);
            _player.Play();
            item.IsPlaying = true;
            PlayingMediaItem = item;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private class PlayMediaCommand : ICommand
        {
            private readonly MediaViewModel _owner;

            public PlayMediaCommand(MediaViewModel owner)
            {
                _owner = owner;
            }

            // Always executable, so never raised.
            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter) => true;

            public void Execute(object parameter) => _owner.Play(parameter as MediaItem);
        }
    }
}
