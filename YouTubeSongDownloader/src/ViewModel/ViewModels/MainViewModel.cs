/*
 * Application-wide root view model, reached through the static Instance that is created on first
 * use of the type. It owns the settings, the download, API and error models, and the collections
 * of song, album and URL searches that other view models report into. Initialise loads persisted
 * state and Finalise writes it back. Changes to SongSearchModels are turned into a LastSongSearch
 * notification so bindings to the latest search refresh.
 */
using PrideTia.ViewModel.ViewModels;
using KKCore.Model.Api;
using KKCore.ViewModel;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace YouTubeSongDownloader.ViewModel.ViewModels
{
    public class MainViewModel : BaseMainViewModel
    {
        /// <summary>
        /// Typed object because it is passed by ref to XmlModelStorer, which may replace it. The
        /// Settings getter casts it back, so a non-null value of another type would make that
        /// getter throw InvalidCastException.
        /// </summary>
        private object _settings;
        private VideoPlayerViewModel _videoPlayerViewModel;

        public ValueObjects.Settings Settings => (ValueObjects.Settings) _settings;

        public DownloadModel DownloadModel { get; }

        public ApiModel ApiModel { get; }

        public ErrorModel ErrorModel { get; }

        public ObservableCollection<SearchModel> SongSearchModels { get; private set; }

        public ObservableCollection<AlbumSearchViewModel> AlbumSearchModels { get; private set; }

        public ObservableCollection<SearchModel> UrlSearchModels { get; private set; }

        public static MainViewModel Instance = new MainViewModel();

        private MainViewModel()
        {
            FiniteStateMaschiene = new Model.StateMaschiene();
            _settings = new ValueObjects.Settings();
            DownloadModel = new DownloadModel();
            ApiModel = new ApiModel();
            ErrorModel = new ErrorModel();
            SongSearchModels = new ObservableCollection<SearchModel>();
            AlbumSearchModels = new ObservableCollection<AlbumSearchViewModel>();
            UrlSearchModels = new ObservableCollection<SearchModel>();
            SongSearchModels.CollectionChanged += SongSearchModelsOnCollectionChanged;
        }

        /// <summary>
        /// Compares the Year setting with firstVersion. An unparsable Year leaves year at 0, so the
        /// result is true only when firstVersion is 0 or less. For example, Year "2016" with
        /// firstVersion 2015 gives true.
        /// </summary>
        public static bool IsNewVersion(int firstVersion)
        {
            var year = 0;
            int.TryParse(YouTubeSongDownloader.Properties.Settings.Default.Year, out year);
            return (year >= firstVersion);
        }

        /// <summary>
        /// Settings are fetched first, so the Language default below applies to the loaded value. A
        /// stored null language is replaced by a new LanguageViewModel.
        /// </summary>
        public void Initialise()
        {
            XmlModelStorer.FetchModel(ref _settings, AppInformation);
            Settings.Language = Settings.Language ?? new LordaNia.ViewModels.LanguageViewModel();
            DownloadModel.FetchModel();
            ApiModel.FetchModel();
        }

        public void Finalise()
        {
            XmlModelStorer.StoreModel(ref _settings, AppInformation);
            DownloadModel.StoreModel();
        }

        private void SongSearchModelsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            OnPropertyChanged("LastSongSearch");
        }

        /// <summary>
        /// Null when no song search exists; otherwise the most recently added one.
        /// </summary>
        public SearchModel LastSongSearch => SongSearchModels.Count == 0 ? null : SongSearchModels.Last();

        public VideoPlayerViewModel VideoPlayerViewModel
        {
            get { return _videoPlayerViewModel; }
            set
            {
                // Skips the notification when the same instance is assigned again.
                if (Equals(value, _videoPlayerViewModel))
                    return;
                _videoPlayerViewModel = value;
                OnPropertyChanged("VideoPlayerViewModel");
            }
        }
    }
}
