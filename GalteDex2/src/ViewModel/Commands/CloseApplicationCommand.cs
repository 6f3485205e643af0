using System;
using System.Windows;
using System.Windows.Input;

namespace GalteDex2.ViewModel.Commands
{
    /// <summary>Closes the main window, which ends the player.</summary>
    public class CloseApplicationCommand : ICommand
    {
        // Always executable, so never raised.
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            Window window = Application.Current?.MainWindow;
            if (window != null)
            {
                window.Close();
            }
        }
    }
}
