// Stand-in for KKCore's RelayCommand (the maker's library, not available): a command running the
// given action.
using System;
using System.Windows.Input;

namespace KKCore.ViewModel
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;

        public RelayCommand(Action<object> execute)
        {
            _execute = execute;
        }

        // Always executable, so never raised.
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute(parameter);
    }
}
