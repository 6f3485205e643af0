// Stand-in for KKCore's StaggeredPropertyChangedInvocator (the maker's library, not available):
// raises PropertyChanged for a property at most once per interval, always with the burst's last change.
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace KKCore.ViewModel
{
    public class StaggeredPropertyChangedInvocator
    {
        private readonly INotifyPropertyChanged _sender;
        private readonly int _intervalMs;
        private readonly Dictionary<string, PropertyChangedEventHandler> _pending = new Dictionary<string, PropertyChangedEventHandler>();
        private readonly object _lock = new object();

        public StaggeredPropertyChangedInvocator(INotifyPropertyChanged sender, int intervalMs)
        {
            _sender = sender;
            _intervalMs = intervalMs;
        }

        /// <summary>
        /// The first change of a burst starts the interval; changes within it only replace the
        /// handler to call, and one notification goes out when the interval ends.
        /// </summary>
        public void Invoke(string propertyName, PropertyChangedEventHandler handler)
        {
            string key = propertyName ?? string.Empty;
            lock (_lock)
            {
                bool scheduled = _pending.ContainsKey(key);
                _pending[key] = handler;
                if (scheduled)
                {
                    return;
                }
            }

            Task.Delay(_intervalMs).ContinueWith(_ =>
            {
                PropertyChangedEventHandler latest;
                lock (_lock)
                {
                    latest = _pending[key];
                    _pending.Remove(key);
                }
                latest?.Invoke(_sender, new PropertyChangedEventArgs(propertyName));
            });
        }
    }
}
