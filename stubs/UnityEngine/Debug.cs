/* Stand-in for UnityEngine.Debug (Unity engine console): every message is printed to standard output. */
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_Lock = new object();

        static void Write(string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (s_Lock)
            {
                Console.Out.WriteLine(prefix + text);
                Console.Out.Flush();
            }
        }

        public static void Log(object message) { Write("", message); }
        /// <summary>
        /// The context object is ignored; Unity uses it to highlight that object in the Editor.
        /// </summary>
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }

        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
    }
}
