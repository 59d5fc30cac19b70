using System;
using System.Collections.Generic;
using Bratenor.Game.Core;

namespace Bratenor.Game.Signal
{
    /// <summary>
    /// Application-wide event hub. Listeners register handlers under an id from
    /// SignalIdentifiers; an emit reaches every handler of that id whose parameter the argument
    /// fits, so a PlayerEntity emitted reaches an Action&lt;IRespawnable&gt;.
    /// </summary>
    public class Signal : Singleton<Signal>
    {
        private readonly Dictionary<int, List<KeyValuePair<ISignal, Delegate>>> m_Handlers = new Dictionary<int, List<KeyValuePair<ISignal, Delegate>>>();

        public void Register(int id, ISignal listener, Action handler)
        {
            Add(id, listener, handler);
        }

        public void Register<T>(int id, ISignal listener, Action<T> handler)
        {
            Add(id, listener, handler);
        }

        /// <summary>
        /// Removes every handler the listener registered under this id.
        /// </summary>
        public void Unregister(int id, ISignal listener)
        {
            List<KeyValuePair<ISignal, Delegate>> handlers;
            if (m_Handlers.TryGetValue(id, out handlers))
                handlers.RemoveAll(handler => handler.Key == listener);
        }

        public void Emit(int id)
        {
            foreach (var handler in Handlers(id))
            {
                var action = handler.Value as Action;
                if (action != null)
                    action();
            }
        }

        public void Emit<T>(int id, T argument)
        {
            foreach (var handler in Handlers(id))
            {
                var type = handler.Value.GetType();
                if (type.IsGenericType && type.GetGenericArguments()[0].IsInstanceOfType(argument))
                    handler.Value.DynamicInvoke(argument);
            }
        }

        private void Add(int id, ISignal listener, Delegate handler)
        {
            List<KeyValuePair<ISignal, Delegate>> handlers;
            if (!m_Handlers.TryGetValue(id, out handlers))
            {
                handlers = new List<KeyValuePair<ISignal, Delegate>>();
                m_Handlers.Add(id, handlers);
            }
            handlers.Add(new KeyValuePair<ISignal, Delegate>(listener, handler));
        }

        /// <summary>
        /// A copy, so handlers may register or unregister while an emit runs.
        /// </summary>
        private List<KeyValuePair<ISignal, Delegate>> Handlers(int id)
        {
            List<KeyValuePair<ISignal, Delegate>> handlers;
            return m_Handlers.TryGetValue(id, out handlers) ? new List<KeyValuePair<ISignal, Delegate>>(handlers) : new List<KeyValuePair<ISignal, Delegate>>();
        }
    }
}
