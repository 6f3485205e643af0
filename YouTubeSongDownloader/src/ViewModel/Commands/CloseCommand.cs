/*
 * Closes the application flow by firing the Close event on the shared main view model's state
 * machine; the command is always enabled and does nothing in design-time previews.
 */
using System;
using System.Windows.Input;
using AbCommons.Helper;
using KKCore.Model;
using static YouTubeSongDownloader.ViewModel.ViewModels.MainViewModel;

namespace YouTubeSongDownloader.ViewModel.Commands
{
    public class CloseCommand : ICommand
    {
        public void Execute(object parameter)
        {
            if (DebugHelper.IsDesignTime())
            {
                return;
            }

            Instance.FiniteStateMaschiene.FireEvent(BaseEvent.Close, null);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            // Forwarding to CommandManager.RequerySuggested lets WPF re-evaluate CanExecute on its
            // own, without this class raising anything.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
