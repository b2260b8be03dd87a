// Stands in for Stan's Assets' UnionAssets.FLE.EventDispatcher: listeners by event name, called in the order they were added.
using System.Collections.Generic;

namespace UnionAssets.FLE
{
    public class EventDispatcher
    {
        private readonly Dictionary<string, List<DataEventHandlerFunction>> listeners = new Dictionary<string, List<DataEventHandlerFunction>>();

        public void addEventListener(string eventName, DataEventHandlerFunction handler)
        {
            if (!listeners.ContainsKey(eventName))
            {
                listeners.Add(eventName, new List<DataEventHandlerFunction>());
            }
            listeners[eventName].Add(handler);
        }

        public void removeEventListener(string eventName, DataEventHandlerFunction handler)
        {
            if (listeners.ContainsKey(eventName))
            {
                listeners[eventName].Remove(handler);
            }
        }

        public void dispatch(string eventName, object data)
        {
            if (!listeners.ContainsKey(eventName))
            {
                return;
            }
            CEvent e = new CEvent(eventName, data, this);
            foreach (DataEventHandlerFunction handler in listeners[eventName].ToArray())
            {
                handler(e);
            }
        }
    }
}
