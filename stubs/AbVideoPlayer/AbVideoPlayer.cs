// Stand-in for the maker's AbVideoPlayer library (not available): the player's view model with its
// media and stop state, and plain controls (a blank pause icon, a remote control holding nothing).
using System.ComponentModel;
using System.Windows.Controls;

namespace AbVideoPlayer.ViewModels
{
    public class AbVideoPlayerViewModel : INotifyPropertyChanged
    {
        private bool _isStoped = true;

        public string Source { get; private set; }

        public bool IsStoped
        {
            get { return _isStoped; }
            private set
            {
                if (value == _isStoped)
                    return;
                _isStoped = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsStoped)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Play(string source)
        {
            Source = source;
            IsStoped = false;
        }
    }
}

namespace AbVideoPlayer.View.Icons
{
    public class PauseIcon : UserControl
    {
        public PauseIcon()
        {
            Content = new Canvas();
        }
    }
}

namespace AbVideoPlayer.View.Controls
{
    public class SmallRemoteControl : UserControl
    {
    }
}
