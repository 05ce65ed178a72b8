// Stand-in for the ZString library (a garbage-free string formatter that the project's
// ZStringEx calls); not served by any package registry in this shape. Only the members that
// ZStringEx calls, formatting through string.Format.
using System;

namespace calrivio
{
    public static class ZString
    {
        /// <summary>
        /// A formatted text that can be interned.
        /// </summary>
        public struct ZText
        {
            private readonly string m_text;

            public ZText(string text)
            {
                m_text = text;
            }

            public string Intern()
            {
                return string.Intern(m_text);
            }

            public override string ToString()
            {
                return m_text;
            }
        }

        private class BlockScope : IDisposable
        {
            public void Dispose()
            {
            }
        }

        /// <summary>
        /// A scope for the texts formatted inside it.
        /// </summary>
        public static IDisposable Block()
        {
            return new BlockScope();
        }

        public static ZText Format<T1>(string format, T1 a)
        {
            return new ZText(string.Format(format, a));
        }

        public static ZText Format<T1, T2>(string format, T1 a, T2 b)
        {
            return new ZText(string.Format(format, a, b));
        }

        public static ZText Format<T1, T2, T3>(string format, T1 a, T2 b, T3 c)
        {
            return new ZText(string.Format(format, a, b, c));
        }
    }
}
