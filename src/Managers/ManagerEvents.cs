/*
 * Keeps one EventBase instance per EventBase subclass, found through Singleton<Tools.Assembly> and
 * keyed by type. The generic Invoke, AddListener, RemoveListener and clear calls are routed to
 * that instance. Init must run before any other call, because every lookup indexes the dictionary
 * directly.
 */
using System;
using System.Collections.Generic;
using Events.Core;
using Tools.Patterns;

namespace Managers
{
    public class ManagerEvents : IManager
    {
        private readonly Dictionary<Type, EventBase> _eventDictionary = new Dictionary<Type, EventBase>();

        public void Init()
        {
            var classList = Singleton<Tools.Assembly>.Instance.GetSubclassListThroughHierarchy<EventBase>();
            foreach (var type in classList)
            {
                var instance = (EventBase) Activator.CreateInstance(type);
                _eventDictionary.Add(type, instance);
            }
        }

        /// <summary>
        /// Asking for a type that Init did not register throws KeyNotFoundException.
        /// </summary>
        public void Invoke<T>() where T : EventBase
        {
            _eventDictionary[typeof(T)].Invoke();
        }
        
        public void AddListener<T>(Action action) where T : EventBase
        {
            _eventDictionary[typeof(T)].Add(action);
        }

        public void RemoveListener<T>(Action action) where T : EventBase
        {
            _eventDictionary[typeof(T)].Remove(action);
        }
        
        public void ClearAllListeners<T>() where T : EventBase
        {
            _eventDictionary[typeof(T)].Clear();
        }

        /// <summary>
        /// Clears the listeners only; the event instances stay registered.
        /// </summary>
        public void Dispose()
        {
            foreach (var evt in _eventDictionary)
                evt.Value.Clear();
        }
    }
}
