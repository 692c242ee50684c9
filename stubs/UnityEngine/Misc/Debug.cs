// Stand-in for Unity's UnityEngine.Debug: logs to standard output, warnings and errors with a level prefix; drawing calls do nothing.
using System;
using System.Globalization;

namespace UnityEngine
{
    public class Debug
    {

        static string Text(object message) => message == null ? "Null" : message.ToString();
        static void Write(string prefix, string text) => Console.Out.WriteLine(prefix + text);

        public static void Log(object message) => Write("", Text(message));
        public static void LogWarning(object message) => Write("Warning: ", Text(message));
        public static void LogError(object message) => Write("Error: ", Text(message));
        public static void LogException(Exception exception) => Write("Exception: ", Text(exception));

        /// <summary>
        /// Unity marks Debug.Assert as conditional on UNITY_ASSERTIONS, so its calls can be
        /// compiled out; this stub sets no such attribute, and the check always runs.
        /// </summary>
        public static void Assert(bool condition)
        {
            if (!condition) Write("Error: ", "Assertion failed");
        }
        public static void Assert(bool condition, object message)
        {
            if (!condition) Write("Error: ", Text(message));
        }
        public static void AssertFormat(bool condition, string format, params object[] args)
        {
            if (!condition) Write("Error: ", string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
    }
}
