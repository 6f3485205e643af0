/*
 * Searches the music service for releases and shows them for choosing. StartSearchCommand runs
 * Search, which queries the service off the GUI thread. When releases come back and the view model
 * is not disposed, Search builds Releases on the GUI thread and selects the first one; selecting a
 * release loads its cover and tracks. Dispose sets a flag that Search checks and disposes the
 * releases shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using AbCommons.Helper;
using AbMusic.Model;
using AbMusic.Network;
using KKCore.ViewModel;
using YouTubeSongDownloader.ViewModel.ValueObjects;

namespace YouTubeSongDownloader.ViewModel.ViewModels
{
    /// <summary>
    /// An album search: the music service's releases for the text; choosing one loads its cover
    /// and tracks.
    /// </summary>
    public class AlbumSearchViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// This one service instance is shared with every release view model built from its
        /// results.
        /// </summary>
        private readonly AbMusicService _service = new AbMusicService();
        private AlbumSearchReleaseViewModel _selectedRelease;
        private bool _isSearching;
        private bool _disposed;

        public AlbumSearchViewModel()
        {
            StartSearchCommand = new RelayCommand(_ => Search());
        }

        public string SearchString { get; set; }

        public RelayCommand StartSearchCommand { get; }

        /// <summary>Made when the first releases are found.</summary>
        public ObservableCollection<AlbumSearchReleaseViewModel> Releases { get; private set; }

        public bool IsSearching
        {
            get { return _isSearching; }
            private set { _isSearching = value; InvokePropertyChanged(nameof(IsSearching)); }
        }

        public AlbumSearchReleaseViewModel SelectedRelease
        {
            get { return _selectedRelease; }
            // Every assignment, even of the same release, starts both loads again.
            set
            {
                _selectedRelease = value;
                _selectedRelease?.LoadAlbumImage();
                _selectedRelease?.LoadTracks();
                InvokePropertyChanged(nameof(SelectedRelease));
            }
        }

        private async void Search()
        {
            IsSearching = true;
            List<Release> releases;
            try
            {
                // Task.Run keeps the service call off the GUI thread; any exception becomes an
                // empty list plus a connection error.
                releases = await Task.Run(() => _service.SearchReleases(SearchString));
            }
            catch (Exception)
            {
                releases = new List<Release>();
                MainViewModel.Instance.ErrorModel.AddError(new ErrorValueObject(ErrorValuePriority.Medium, ErrorValueReason.InernetConnectionIssue));
            }
            // An empty result leaves the earlier Releases on screen.
            if (releases.Count > 0 && !_disposed)
            {
                ViewHelper.ExecuteOnGuiThread(() => ShowReleases(releases));
            }
            IsSearching = false;
        }

        private void ShowReleases(List<Release> releases)
        {
            // Releases is replaced, not cleared, and its setter does not notify, hence the
            // explicit notification below.
            Releases = new ObservableCollection<AlbumSearchReleaseViewModel>();
            foreach (Release release in releases)
            {
                Releases.Add(new AlbumSearchReleaseViewModel(release, _service));
            }
            InvokePropertyChanged(nameof(Releases));
            // Index 0 exists because Search only gets here with at least one release.
            SelectedRelease = Releases[0];
        }

        public void Dispose()
        {
            _disposed = true;
            if (Releases != null)
            {
                DisposeReleases();
            }
        }

        private void DisposeReleases()
        {
            foreach (AlbumSearchReleaseViewModel release in Releases)
            {
                release.Dispose();
            }
        }
    }
}
