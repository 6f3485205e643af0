/*
 * Opens the in-app video player: an optional song value object becomes a fresh
 * VideoPlayerViewModel stored on the main view model, then the OpenVideoPlayer event is fired on
 * the shared state machine through an FsmFireEventCommand.
 */
using System;
using System.Windows.Input;
using AbCommons.Helper;
using KKCore.ViewModel.Commands;
using static YouTubeSongDownloader.Model.StateMaschiene;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;
using static YouTubeSongDownloader.ViewModel.ViewModels.MainViewModel;

namespace YouTubeSongDownloader.ViewModel.Commands
{
    public class PlayVideoCommand : ICommand
    {
        public void Execute(object parameter)
        {
            if (DebugHelper.IsDesignTime())
            {
                return;
            }

            if (!CanExecute(parameter))
            {
                return;
            }

            // With a null parameter the current player view model is kept, so the player reopens
            // whatever result was loaded before; a non-null parameter must be a SongValueObject
            // for the cast.
            if (parameter != null)
            {
                var songValueObject = (SongValueObject) parameter;
                // The view model is replaced before the event fires so the player state opens on
                // the new result.
                Instance.VideoPlayerViewModel = new VideoPlayerViewModel(songValueObject.Result);
            }

            FsmFireEventCommand fireEvent = new FsmFireEventCommand
            {
                Fsm = Instance.FiniteStateMaschiene
            };

            // The event is fired only when the wrapper's CanExecute allows it; otherwise the new
            // view model is set but the state does not change.
            if (fireEvent.CanExecute(Event.OpenVideoPlayer))
            {
                fireEvent.Execute(Event.OpenVideoPlayer);
            }
        }

        public bool CanExecute(object parameter)
        {
            if (DebugHelper.IsDesignTime())
            {
                return true;
            }

            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
