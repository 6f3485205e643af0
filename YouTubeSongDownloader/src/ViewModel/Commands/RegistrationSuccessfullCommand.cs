/*
 * Fires ExecuteApplication on the shared state machine held by the main view model's Instance,
 * with null as the second argument; CanExecuteChanged follows CommandManager's requery.
 */
using System;
using System.Windows.Input;
using KKCore.Model;
using static YouTubeSongDownloader.ViewModel.ViewModels.MainViewModel;

namespace YouTubeSongDownloader.ViewModel.Commands
{
    /// <summary>
    /// Moves the state machine on to running the application after a successful registration.
    /// </summary>
    public class RegistrationSuccessfullCommand : ICommand
    {
        public void Execute(object parameter)
        {
            // CanExecute returns true for any parameter, including null, so this guard never stops
            // execution.
            if (!CanExecute(parameter))
            {
                return;
            }

            Instance.FiniteStateMaschiene.FireEvent(BaseEvent.ExecuteApplication, null);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
