// Stand-in for KKCore's HardExitCommand (the maker's library, not available): ends the process at
// once.
using System;
using System.Windows.Input;

namespace KKCore.ViewModel.Commands
{
    public class HardExitCommand : ICommand
    {
        // Always executable, so never raised.
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            Environment.Exit(0);
        }
    }
}
