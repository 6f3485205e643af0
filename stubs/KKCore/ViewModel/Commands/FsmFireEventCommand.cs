// Stand-in for KKCore's FsmFireEventCommand (the maker's library, not available): fires the event
// given as parameter on the state machine.
using System;
using System.Windows.Input;
using KKCore.Model;

namespace KKCore.ViewModel.Commands
{
    public class FsmFireEventCommand : ICommand
    {
        public FiniteStateMaschiene Fsm { get; set; }

        // The machine's state is asked on each call, so nothing is raised.
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return Fsm != null && parameter is IComparable && Fsm.CanFireEvent((IComparable)parameter);
        }

        public void Execute(object parameter)
        {
            Fsm?.FireEvent((IComparable)parameter, null);
        }
    }
}
