// Stand-in for KKCore's BaseMainViewModel (the maker's library, not available): the application's
// main view model with its state machine; AppState changes with every state change.
using System;
using System.ComponentModel;
using AlbeLix.Models;
using KKCore.Model;

namespace KKCore.ViewModel
{
    public class BaseMainViewModel : INotifyPropertyChanged
    {
        private FiniteStateMaschiene _finiteStateMaschiene;

        public AppInformation AppInformation { get; set; }

        public FiniteStateMaschiene FiniteStateMaschiene
        {
            get { return _finiteStateMaschiene; }
            set
            {
                if (_finiteStateMaschiene != null)
                    _finiteStateMaschiene.StateChanged -= OnStateChanged;
                _finiteStateMaschiene = value;
                if (_finiteStateMaschiene != null)
                    _finiteStateMaschiene.StateChanged += OnStateChanged;
                OnPropertyChanged(nameof(FiniteStateMaschiene));
                OnPropertyChanged(nameof(AppState));
            }
        }

        public IComparable AppState => FiniteStateMaschiene?.CurrentState;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(AppState));
        }
    }
}
