using System.ComponentModel;
using System.Linq;
using PrideTia.Model.DataTransferObjects;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    /// <summary>A song the user may download: a result with its title, length and thumbnail.</summary>
    public class SongValueObject : INotifyPropertyChanged
    {
        private bool _downloadTriggert;

        public string Title { get; set; }

        public string Duration { get; set; }

        public ThumbnailValueObject Thumbnail { get; set; }

        public Result Result { get; set; }

        public bool DownloadTriggert
        {
            get { return _downloadTriggert; }
            set
            {
                _downloadTriggert = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DownloadTriggert)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The song of a search result. Its thumbnail is the result's first; without one it is empty, so
        /// later code never sees null.
        /// </summary>
        public static SongValueObject FromResult(Result result)
        {
            return new SongValueObject
            {
                Title = result.Title,
                Duration = result.Duration,
                Thumbnail = new ThumbnailValueObject { OriginUrl = result.Thumbnails.FirstOrDefault() },
                Result = result
            };
        }
    }
}
