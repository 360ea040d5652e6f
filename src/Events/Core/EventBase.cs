using System;

namespace Events.Core
{
    /// <summary>
    /// The listeners of one event. ManagerEvents makes one instance of each concrete subclass.
    /// </summary>
    public abstract class EventBase
    {
        private Action _listeners;

        public void Add(Action listener)
        {
            _listeners += listener;
        }

        public void Remove(Action listener)
        {
            _listeners -= listener;
        }

        public void Clear()
        {
            _listeners = null;
        }

        public void Invoke()
        {
            if (_listeners != null)
            {
                _listeners.Invoke();
            }
        }
    }
}
