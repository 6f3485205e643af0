/*
 * Collects errors reported from any thread and signals the newest to the view. AddError queues the
 * update on the GUI thread, where the error is appended, becomes LastError and sets IsError.
 * Errors are never removed here.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using AbCommons.Helper;
using YouTubeSongDownloader.ViewModel.ValueObjects;

namespace YouTubeSongDownloader.ViewModel.ViewModels
{
    /// <summary>The errors shown to the user; IsError stays set until the error view's time is up.</summary>
    public class ErrorModel : INotifyPropertyChanged
    {
        private bool _isError;
        private ErrorValueObject _lastError;

        public ObservableCollection<ErrorValueObject> Errors { get; } = new ObservableCollection<ErrorValueObject>();

        public bool IsError
        {
            get { return _isError; }
            // Settable from outside so the flag can be cleared; the next AddError sets it again.
            set
            {
                _isError = value;
                OnPropertyChanged(nameof(IsError));
            }
        }

        public ErrorValueObject LastError
        {
            get { return _lastError; }
            private set
            {
                _lastError = value;
                OnPropertyChanged(nameof(LastError));
            }
        }

        public void AddError(ErrorValueObject error)
        {
            // LastError is set before IsError, so a handler of IsError already sees the new error.
            ViewHelper.ExecuteOnGuiThread(() =>
            {
                Errors.Add(error);
                LastError = error;
                IsError = true;
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
