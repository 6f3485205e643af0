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
    /// PlayCommand plays one through the given player and marks it playing. Position follows the
    /// player and seeks it; at the end of an item the next one plays.
    /// </summary>
    public class MediaViewModel : INotifyPropertyChanged
    {
        public VlcErrorHandlingHelper errorHelper = new VlcErrorHandlingHelper();

        private readonly VlcPlayer _player;
        private readonly VlcPlayerViewModel _vlcPlayerViewModel;
        private readonly MediaProviderHelper _mediaProvider = new MediaProviderHelper();
        private readonly ObservableCollection<MediaItem> _items = new ObservableCollection<MediaItem>();
        private List<string> _libraryPaths = new List<string>();
        private MediaItem _selectedMediaItem;
        private MediaItem _playingMediaItem;
        private bool _isPositionUpdateBlocked;
        private double _position;

        public MediaViewModel(VlcPlayer player)
        {
            _player = player;
            _vlcPlayerViewModel = new VlcPlayerViewModel(player);
            _vlcPlayerViewModel.positionProvider.positionEvent += OnPositionUpdate;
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

        /// <summary>Set while the slider is held; letting it go seeks to where it was left.</summary>
        public bool IsPositionUpdateBlocked
        {
            get { return _isPositionUpdateBlocked; }
            set
            {
                bool released = _isPositionUpdateBlocked && !value;
                _isPositionUpdateBlocked = value;
                if (released)
                {
                    Seek();
                }
            }
        }

        /// <summary>How far the playing item is, from 0 to 1; setting it seeks, once the slider is let go.</summary>
        public double Position
        {
            get { return _position; }
            set
            {
                _position = value;
                if (!IsPositionUpdateBlocked)
                {
                    Seek();
                }
            }
        }

        public TimeSpan Length => PlayingMediaItem?.Duration ?? TimeSpan.Zero;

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
            private set
            {
                _playingMediaItem = value;
                OnPropertyChanged(nameof(PlayingMediaItem));
                OnPropertyChanged(nameof(Length));
            }
        }

        /// <summary>Filters the items to those whose title or artist holds the text; empty shows all.</summary>
        public void Filter(string text)
        {
            MediaItems.Filter = string.IsNullOrEmpty(text) ? null : new Predicate<object>(item => ((MediaItem)item).Matches(text));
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
            try
            {
                _vlcPlayerViewModel.LoadMedia(item.Path);
            }
            catch (Exception exception)
            {
                // The view rebuilds the player; the item is not marked playing.
                PlayingMediaItem = null;
                errorHelper.OnRaiseVlcExceptionEvent(exception);
                return;
            }
            item.IsPlaying = true;
            PlayingMediaItem = item;
        }

        private void Seek()
        {
            _player.Time = TimeSpan.FromSeconds(_position * Length.TotalSeconds);
        }

        private void OnPositionUpdate(object sender, TimeSpan time)
        {
            if (Length <= TimeSpan.Zero)
            {
                return;
            }
            if (time >= Length)
            {
                PlayNext();
            }
            else if (!IsPositionUpdateBlocked)
            {
                _position = time.TotalSeconds / Length.TotalSeconds;
                OnPropertyChanged(nameof(Position));
            }
        }

        /// <summary>The item after the playing one in the list plays and is selected; after the last, the player stops.</summary>
        private void PlayNext()
        {
            MediaItem next = MediaItems.Cast<MediaItem>().SkipWhile(item => item != PlayingMediaItem).Skip(1).FirstOrDefault();
            if (next == null)
            {
                _player.Stop();
                return;
            }
            SelectedMediaItem = next;
            MediaItems.MoveCurrentTo(next);
            Play(next);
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
