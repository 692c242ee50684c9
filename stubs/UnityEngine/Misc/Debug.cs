// Stand-in for Unity's UnityEngine.Debug: logs to standard output, warnings and errors with a level prefix.
using System;

namespace UnityEngine
{
    public class Debug
    {
        static string Text(object message) => message == null ? "Null" : message.ToString();
        /// <summary>
        /// All levels go to standard output with no stack trace, unlike Unity's log.
        /// </summary>
        static void Write(string prefix, string text) => Console.Out.WriteLine(prefix + text);

        public static void Log(object message) => Write("", Text(message));
        public static void LogWarning(object message) => Write("Warning: ", Text(message));
        public static void LogError(object message) => Write("Error: ", Text(message));
        public static void LogException(Exception exception) => Write("Exception: ", Text(exception));

        public static void Assert(bool condition, object message)
        {
            if (!condition) Write("Error: ", Text(message));
        }
    }
}
