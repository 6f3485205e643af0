/*
 * Lists one album track for ticking and finds its videos. StartSearch marks itself running,
 * searches for the artist and title, copies the first result group's results onto YouTubeItems on
 * the GUI thread, and reports a failed connection or an empty result to the main error model.
 * Dispose only sets a flag that StartSearch reads after the search returns, so a disposed track
 * neither fills its list nor reports a missing song.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using AbCommons.Helper;
using AbMusic.Model;
using KKCore.ViewModel;
using PrideTia.ViewModel.ViewModels;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    /// <summary>One track of an album; its search finds the track's videos (artist and title).</summary>
    public class AlbumSearchTrackViewModel : BaseViewModel, IDisposable
    {
        private readonly ReleaseTrack _track;
        /// <summary>
        /// Tracks start ticked.
        /// </summary>
        private bool _isChecked = true;
        private bool _isYouTubeSearchRunning;
        private bool _disposed;

        public AlbumSearchTrackViewModel(ReleaseTrack track, AlbumSearchReleaseViewModel release)
        {
            _track = track;
        }

        public string Title => _track.Title;

        public string Artist => _track.ArtistName;

        public ObservableCollection<SongValueObject> YouTubeItems { get; } = new ObservableCollection<SongValueObject>();

        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; InvokePropertyChanged(nameof(IsChecked)); }
        }

        public bool IsYouTubeSearchRunning
        {
            get { return _isYouTubeSearchRunning; }
            private set { _isYouTubeSearchRunning = value; InvokePropertyChanged(nameof(IsYouTubeSearchRunning)); }
        }

        public async void StartSearch()
        {
            IsYouTubeSearchRunning = true;
            // Artist "A" and title "B" give the query "A B".
            var search = new SearchModel { SearchString = Artist + " " + Title };
            try
            {
                await search.StartSongSearch();
            }
            catch (Exception)
            {
                MainViewModel.Instance.ErrorModel.AddError(new ErrorValueObject(ErrorValuePriority.Medium, ErrorValueReason.InernetConnectionIssue));
            }

            // Only the first result group counts, and ToList gives a separate list for the
            // GUI-thread loop. This line also runs after a search that threw.
            var results = search.Results?.FirstOrDefault()?.Results.ToList();
            ViewHelper.ExecuteOnGuiThread(() =>
            {
                foreach (var result in _disposed || results == null ? Enumerable.Empty<PrideTia.Model.DataTransferObjects.Result>() : results)
                {
                    YouTubeItems.Add(SongValueObject.FromResult(result));
                }
            });
            // Null and empty results are both reported, so a thrown search whose results stay null
            // adds this error after the connection one.
            if (!_disposed && (results == null || results.Count == 0))
            {
                MainViewModel.Instance.ErrorModel.AddError(new ErrorValueObject(ErrorValuePriority.Low, ErrorValueReason.SongNotFoundInAlbumSearch));
            }
            IsYouTubeSearchRunning = false;
        }

        /// <summary>Results of a search still running are dropped.</summary>
        public void Dispose()
        {
            _disposed = true;
        }
    }
}
