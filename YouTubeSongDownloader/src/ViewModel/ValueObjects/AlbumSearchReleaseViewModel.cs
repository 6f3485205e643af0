/*
 * Wraps one album release for the album search view, exposing its title, artist, cover image and a
 * collection of per-track view models. The cover and the track list load on background tasks, and
 * their results are applied on the GUI thread. Each of the two loads keeps its own
 * CancellationTokenSource: a new load cancels the previous one, and Dispose cancels both, so
 * results that arrive late are dropped. Track lists are cached on the Release itself. Selecting a
 * track or running the search command starts YouTube searches on tracks that have no results yet,
 * and load failures go to the shared ErrorModel instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using AbCommons.Helper;
using AbMusic.Model;
using AbMusic.Network;
using KKCore.ViewModel;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    public class AlbumSearchReleaseViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Shared with the service calls, which receive it as their argument; LoadTracks also
        /// writes the fetched tracks and the loaded flag back onto it.
        /// </summary>
        private readonly Release _release;
        private readonly AbMusicService _abMusicService;
        private BitmapImage _image;
        private bool _isTracksLoading;
        private AlbumSearchTrackViewModel _selectedTrack;
        private CancellationTokenSource _cancelTokenSourceAlbumImage;
        private CancellationTokenSource _cancelTokenSourceLoadingTracks;

        public AlbumSearchReleaseViewModel(Release release, AbMusicService service)
        {
            if (release == null)
                throw new ArgumentNullException("Release");
            _release = release;
            _abMusicService = service;
            Tracks = new ObservableCollection<AlbumSearchTrackViewModel>();
            StartYouTubeSearchCommand = new RelayCommand(ExecuteYouTubeSearch);
        }

        public string Title => _release.Title;

        public string Artist => _release.ArtistName;

        public BitmapImage Image
        {
            get { return _image; }
            set
            {
                _image = value;
                InvokePropertyChanged("Image");
            }
        }

        public bool IsTracksLoading
        {
            get { return _isTracksLoading; }
            set
            {
                _isTracksLoading = value;
                InvokePropertyChanged("IsTracksLoading");
            }
        }

        /// <summary>
        /// Selecting a track with an empty YouTubeItems list starts its search straight away. A
        /// null selection makes the null-conditional comparison false, so no search starts.
        /// </summary>
        public AlbumSearchTrackViewModel SelectedTrack
        {
            get
            {
                return _selectedTrack;
            }
            set
            {
                _selectedTrack = value;
                if (_selectedTrack?.YouTubeItems.Count == 0)
                {
                    _selectedTrack.StartSearch();
                }
                InvokePropertyChanged("SelectedTrack");
            }
        }

        /// <summary>
        /// GetCover is not interrupted by cancellation. The token is checked after it returns, so a
        /// superseded request never overwrites the cover set by a newer one. A cancelled token also
        /// stops the task from starting and skips the continuation that clears the field.
        /// </summary>
        public void LoadAlbumImage()
        {
            if (_cancelTokenSourceAlbumImage != null)
                _cancelTokenSourceAlbumImage.Cancel();
            _cancelTokenSourceAlbumImage = new CancellationTokenSource();
            var ct = _cancelTokenSourceAlbumImage.Token;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var image = _abMusicService.GetCover(_release);
                    if (ct.IsCancellationRequested) return;
                    ViewHelper.ExecuteOnGuiThread(() => { Image = image; });
                }
                catch
                {
                    MainViewModel.Instance.ErrorModel?.AddError(new ErrorValueObject(ErrorValuePriority.Low, ErrorValueReason.WebTimeoutCover));
                }
            }, _cancelTokenSourceAlbumImage.Token)
                .ContinueWith(d => _cancelTokenSourceAlbumImage = null, _cancelTokenSourceAlbumImage.Token);
        }

        public ObservableCollection<AlbumSearchTrackViewModel> Tracks { get; }

        public Release Release => _release;

        /// <summary>
        /// Any running load is cancelled first. After that, a release whose tracks are already
        /// loaded returns immediately and keeps its current Tracks.
        /// </summary>
        public async void LoadTracks()
        {
            if (_cancelTokenSourceLoadingTracks != null)
                _cancelTokenSourceLoadingTracks.Cancel();

            if (_release.ReleaseTracksLoaded)
                return;

            _cancelTokenSourceLoadingTracks = new CancellationTokenSource();
            var ct = _cancelTokenSourceLoadingTracks.Token;
            IsTracksLoading = true;
            try
            {
                // StartNew with an async lambda returns a Task of Task; Unwrap makes the await
                // below finish only after the GUI update and IsTracksLoading = false.
                await Task.Factory.StartNew(async () =>
                {
                    List<ReleaseTrack> tracks;
                    try
                    {
                        tracks = _abMusicService.GetTracksForRelease(_release);
                    }
                    catch (Exception)
                    {
                        tracks = new List<ReleaseTrack>();
                        MainViewModel.Instance.ErrorModel?.AddError(new ErrorValueObject(ErrorValuePriority.Medium, ErrorValueReason.InernetConnectionIssue));
                    }

                    // Dispose or a newer load cancels this one, which then drops its tracks.
                    if (ct.IsCancellationRequested) return;
                    _release.ReleaseTracks = tracks;
                    _release.ReleaseTracksLoaded = true;
                    await ViewHelper.AwaitExecuteOnGuiThread(() =>
                    {
                        Tracks.Clear();
                        if (tracks != null)
                        {
                            foreach (var track in tracks)
                            {
                                Tracks.Add(new AlbumSearchTrackViewModel(track, this));
                            }
                        }
                        if (Tracks.Count > 0)
                        {
                            SelectedTrack = Tracks[0];
                        }
                    });
                    IsTracksLoading = false;
                }, _cancelTokenSourceLoadingTracks.Token).Unwrap().ContinueWith((d) => _cancelTokenSourceLoadingTracks = null, _cancelTokenSourceLoadingTracks.Token);
                InvokePropertyChanged("Tracks");
            }
            catch (TaskCanceledException)
            { }
        }

        public RelayCommand StartYouTubeSearchCommand { get; private set; }

        /// <summary>
        /// True as soon as any track is checked; an empty track list gives false.
        /// </summary>
        public bool IsYouTubeSearchEnabled
        {
            get
            {
                if (Tracks != null && Tracks.Count > 0)
                {
                    return Tracks.Any(p => p.IsChecked);
                }
                return false;
            }
        }

        /// <summary>
        /// Handler for StartYouTubeSearchCommand; the command parameter is ignored.
        /// </summary>
        void ExecuteYouTubeSearch(object o)
        {
            if (Tracks != null)
            {
                foreach (var albumSearchTrackViewModel in Tracks)
                {
                    if (albumSearchTrackViewModel.IsChecked 
                        && albumSearchTrackViewModel.YouTubeItems.Count == 0 
                        && !albumSearchTrackViewModel.IsYouTubeSearchRunning)
                    {
                        albumSearchTrackViewModel.StartSearch();
                    }
                }
            }
        }

        public void StartSearchForCheckedTracks()
        {
            if (Tracks == null)
                return;
            foreach (var trackViewModel in Tracks)
            {
                // Tracks that already have results or a search in progress are skipped, so
                // repeated calls do not start a second search for the same track.
                var needsSearch = trackViewModel.IsChecked
                                  && trackViewModel.YouTubeItems.Count == 0
                                  && !trackViewModel.IsYouTubeSearchRunning;
                if (needsSearch)
                    trackViewModel.StartSearch();
            }
        }

        /// <summary>
        /// Cancelling both sources makes in-flight loads discard their results; each child track
        /// view model is then disposed as well.
        /// </summary>
        public void Dispose()
        {
            if (_cancelTokenSourceAlbumImage != null)
                _cancelTokenSourceAlbumImage.Cancel();

            if (_cancelTokenSourceLoadingTracks != null)
                _cancelTokenSourceLoadingTracks.Cancel();

            if (Tracks.Count > 0)
            {
                foreach (var albumSearchTrackViewModel in Tracks)
                {
                    albumSearchTrackViewModel.Dispose();
                }
            }
        }
    }
}
