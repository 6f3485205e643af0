// Stand-in for KKCore's hierarchical state machine (the maker's library, not available). States
// and events are enum values of any family (the framework's BaseState/BaseEvent and an
// application's own); a state may have a parent, and being in a state means being in its parents.
using System;
using System.Collections.Generic;

namespace KKCore.Model
{
    public enum BaseState
    {
        Registration,
        Search,
        Closed
    }

    public enum BaseEvent
    {
        ExecuteApplication,
        Close
    }

    public class FiniteStateMaschiene
    {
        private readonly Dictionary<IComparable, IComparable> _parents = new Dictionary<IComparable, IComparable>();
        private readonly Dictionary<Tuple<IComparable, IComparable>, IComparable> _transitions = new Dictionary<Tuple<IComparable, IComparable>, IComparable>();

        public FiniteStateMaschiene(IComparable initialState)
        {
            CurrentState = initialState;
        }

        public IComparable CurrentState { get; private set; }

        public event EventHandler StateChanged;

        protected void AddState(IComparable state, IComparable parent)
        {
            _parents[state] = parent;
        }

        protected void AddTransition(IComparable from, IComparable fireEvent, IComparable to)
        {
            _transitions[Tuple.Create(from, fireEvent)] = to;
        }

        public bool IsInState(IComparable state)
        {
            for (IComparable current = CurrentState; current != null; current = Parent(current))
            {
                if (Equals(current, state))
                    return true;
            }
            return false;
        }

        public bool CanFireEvent(IComparable fireEvent)
        {
            return Target(fireEvent) != null;
        }

        /// <summary>
        /// Takes the transition of the innermost state (the current one, then its parents) that
        /// has one for the event; an event no state takes changes nothing.
        /// </summary>
        public void FireEvent(IComparable fireEvent, object data)
        {
            IComparable target = Target(fireEvent);
            if (target == null)
                return;
            CurrentState = target;
            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        private IComparable Target(IComparable fireEvent)
        {
            for (IComparable current = CurrentState; current != null; current = Parent(current))
            {
                IComparable target;
                if (_transitions.TryGetValue(Tuple.Create(current, fireEvent), out target))
                    return target;
            }
            return null;
        }

        private IComparable Parent(IComparable state)
        {
            IComparable parent;
            return _parents.TryGetValue(state, out parent) ? parent : null;
        }
    }
}
