using System;
using System.ComponentModel;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    /// <summary>A navigation entry: the event it fires, its label's resource key and whether it flashes.</summary>
    public class NavigationValueObject : INotifyPropertyChanged
    {
        private bool _flash;

        public IComparable Type { get; set; }

        public string LabelReference { get; set; }

        public bool Flash
        {
            get { return _flash; }
            set
            {
                _flash = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Flash)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
