/*
 * Toggles the main window between borderless maximized and a normal bordered window, and is always
 * executable.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace GalteDex2.ViewModel.Commands
{
    /// <summary>Switches the main window between full screen (maximized, borderless) and normal.</summary>
    public class ToggleApplicationSizeCommand : ICommand
    {
        // Always executable, so never raised.
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            Window window = Application.Current?.MainWindow;
            if (window == null)
            {
                return;
            }
            // Maximized turns back to Normal with a border. Any other state, Minimized included,
            // becomes full screen.
            bool fullScreen = window.WindowState != WindowState.Maximized;
            window.WindowStyle = fullScreen ? WindowStyle.None : WindowStyle.SingleBorderWindow;
            window.WindowState = fullScreen ? WindowState.Maximized : WindowState.Normal;
        }
    }
}
