/*
 * Holds one library file's tags and play state. Title, Artist, Album and IsPlaying raise
 * PropertyChanged so a bound list refreshes, and Matches serves the library's text filter.
 */
using System;
using System.ComponentModel;

namespace GalteDex2.Model {
    /// <summary>One media file of the library; the list shows its public properties.</summary>
    public class MediaItem : INotifyPropertyChanged {
        private string _title;
        private string _artist;
        private string _album;
        private bool _isPlaying;

        public string Title {
            get { return _title; }
            set { _title = value; OnPropertyChanged(nameof(Title)); }
        }

        public string Artist {
            get { return _artist; }
            set { _artist = value; OnPropertyChanged(nameof(Artist)); }
        }

        public string Album {
            get { return _album; }
            set { _album = value; OnPropertyChanged(nameof(Album)); }
        }

        /// <summary>
        /// Duration, FilterType and Path raise no PropertyChanged, so a later change does not reach
        /// a bound view.
        /// </summary>
        public TimeSpan Duration { get; set; }

        public MediaFilterType FilterType { get; set; }

        public bool IsPlaying {
            get { return _isPlaying; }
            set { _isPlaying = value; OnPropertyChanged(nameof(IsPlaying)); }
        }

        public string Path { get; set; }

        /// <summary>Whether the title or the artist holds the text, in any case.</summary>
        public bool Matches(string text) {
            // A null title or artist counts as no match through -1; "bea" matches the artist "The
            // Beatles" because case is ignored.
            return (Title?.IndexOf(text, StringComparison.OrdinalIgnoreCase) ?? -1) >= 0
                || (Artist?.IndexOf(text, StringComparison.OrdinalIgnoreCase) ?? -1) >= 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
