using System.Collections.Generic;

namespace enum2int
{
    /// <summary>
    /// A list of handlers that a derived event calls in the order they were added; handlers may
    /// be added or removed while it calls them.
    /// </summary>
    public abstract class EventBase<TFunc> where TFunc : class
    {
        private readonly List<TFunc> m_handlers = new List<TFunc>();

        public void AddListener(TFunc f)
        {
            if (f != null && !m_handlers.Contains(f))
                m_handlers.Add(f);
        }

        public void RemoveListener(TFunc f)
        {
            m_handlers.Remove(f);
        }

        protected abstract void Call(TFunc f);

        protected void CallAll()
        {
            TFunc[] handlers = m_handlers.ToArray();
            for (int i = 0; i < handlers.Length; i++)
                Call(handlers[i]);
        }
    }
}
