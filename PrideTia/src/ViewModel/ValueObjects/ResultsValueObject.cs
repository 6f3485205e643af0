/*
 * Holds one streaming host's search results for display: the host searcher, an observable list of
 * its results, and the host's label and logo read from that searcher. SearchModel fills one of
 * these per host by adding items to Results. The Results collection is created once in the
 * constructor and cannot be replaced from outside the class. Change notifications let bound views
 * refresh.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using PrideTia.Model.Api;
using PrideTia.Model.DataTransferObjects;

namespace PrideTia.ViewModel.ValueObjects
{
    public class ResultsValueObject : INotifyPropertyChanged
    {
        public int Take { get; set; } = 4;
        private ObservableCollection<Result> _results;
        private IStreamingHostSearcher _hoster;

        public ResultsValueObject()
        {
            Results = new ObservableCollection<Result>();
        }

        public ObservableCollection<Result> Results
        {
            get { return _results; }
            private set
            {
                if (Equals(value, _results))
                {
                    return;
                }
                _results = value;
                OnPropertyChanged("Results");
            }
        }

        public IStreamingHostSearcher Hoster
        {
            get { return _hoster; }
            set
            {
                if (Equals(value, _hoster))
                {
                    return;
                }
                _hoster = value;
                OnPropertyChanged("Hoster");

                // HosterLabel and HosterLogo are computed from Hoster on every read, so a new host
                // must announce both for bindings to query them again.
                OnPropertyChanged("HosterLabel");
                OnPropertyChanged("HosterLogo");
            }
        }

        public string HosterLabel
        {
            get { return Hoster.GetLabel(); }
        }

        public BitmapImage HosterLogo
        {
            get { return Hoster.GetLogo(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
