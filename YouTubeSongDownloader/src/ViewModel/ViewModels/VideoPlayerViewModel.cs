/*
 * Shows a search result in the embedded player. The constructor wires up notifications from the
 * player and the parse model, loads the given result and hands it to the parse model. Whenever the
 * parse model reports a new Result, Load takes that one, picks a format and starts playback.
 */
using System.ComponentModel;
using System.Linq;
using AbVideoPlayer.ViewModels;
using PrideTia.Model.DataTransferObjects;
using PrideTia.ViewModel.ViewModels;

namespace YouTubeSongDownloader.ViewModel.ViewModels
{
    /// <summary>
    /// Plays a result in the player: a shallow result is parsed first, then the best format with
    /// picture and sound plays.
    /// </summary>
    public class VideoPlayerViewModel : INotifyPropertyChanged
    {
        private readonly ParseModel _parseModel = new ParseModel();
        private Result _result;
        private Format _format;

        public VideoPlayerViewModel(Result result)
        {
            AbVideoPlayerViewModel = new AbVideoPlayerViewModel();
            // Player property names are passed on unchanged, so bindings on this view model also
            // hear the player's changes.
            AbVideoPlayerViewModel.PropertyChanged += (sender, e) => OnPropertyChanged(e.PropertyName);
            _parseModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(ParseModel.Result))
                    Load(_parseModel.Result);
            };
            // The handler is attached before the parse model gets the result, so a notification
            // raised by that assignment reaches Load.
            Load(result);
            _parseModel.Result = result;
        }

        public AbVideoPlayerViewModel AbVideoPlayerViewModel { get; }

        public Result Result
        {
            get { return _result; }
            private set { _result = value; OnPropertyChanged(nameof(Result)); }
        }

        public Format Format
        {
            get { return _format; }
            private set { _format = value; OnPropertyChanged(nameof(Format)); }
        }

        private void Load(Result result)
        {
            Result = result;
            // A null or shallow result keeps the previous Format and playback.
            if (result == null || result.IsShallow)
                return;
            // The first non-negative index wins, in this order. For example, -1 for video with
            // audio and 3 for video alone gives 3; all -1 gives no format and no playback.
            int index = new[] { result.BestVideoFormatWithAudio, result.BestVideoFormat, result.BestAudioFormatWithSmallestVideo, result.BestAudioFormat }.Where(i => i >= 0).DefaultIfEmpty(-1).First();
            Format = index >= 0 ? result.Formats[index] : null;
            if (Format != null)
                AbVideoPlayerViewModel.Play(Format.Url);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
