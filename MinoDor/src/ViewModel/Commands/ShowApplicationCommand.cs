using System;
using System.Windows;
using System.Windows.Input;

namespace MinoDor.ViewModel.Commands
{
    /// <summary>
    /// Brings the main window back: restored from minimized, shown and activated. It may be run
    /// from any thread (a second start signals it from a background thread).
    /// </summary>
    public class ShowApplicationCommand : ICommand
    {
        // Always executable, so never raised.
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                Window window = Application.Current.MainWindow;
                if (window == null)
                {
                    return;
                }
                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }
                window.Show();
                window.Activate();
            });
        }
    }
}
