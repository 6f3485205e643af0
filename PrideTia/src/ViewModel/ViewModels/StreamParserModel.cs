/*
 * Provides the single shared list of host searchers that SearchModel and ParseModel consult. The
 * instance is created when the type is first used. The private constructor fills the list in a
 * fixed order, which decides which host claims a direct URL and the order in which grouped results
 * appear.
 */
using System.ComponentModel;
using AlbeLix.Collections;
using PrideTia.Model.Api;

namespace PrideTia.ViewModel.ViewModels
{
    public class StreamParserModel : INotifyPropertyChanged
    {
        public static StreamParserModel Instance = new StreamParserModel();

        private StreamParserModel()
        {
            _supportedHosts = new ThreadSafeObservableCollection<IStreamingHostSearcher>();
            // Listed before AnySupportedUrlSearcher so it gets the first chance to claim a direct link.
            // StartSongSearch takes the first match and flags its items as playlist items.
            _supportedHosts.Add(new YouTubePlayListSearcher());
            _supportedHosts.Add(new AnySupportedUrlSearcher());
            // In the fallback search every host is queried in list order, and the filtered results
            // keep that order.
            _supportedHosts.Add(new VevoSearcher());
        }

        private ThreadSafeObservableCollection<IStreamingHostSearcher> _supportedHosts;

        public ThreadSafeObservableCollection<IStreamingHostSearcher> SupportedHosts
        {
            get { return _supportedHosts; }
            set
            {
                if (Equals(value, _supportedHosts))
                {
                    return;
                }
                _supportedHosts = value;
                OnPropertyChanged("SupportedHosts");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
