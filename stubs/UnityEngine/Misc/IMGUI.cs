// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent): draws nothing; queued clicks, choices and typed text reach the controls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUI
    {
        public delegate void WindowFunction(int id);

        static readonly object gate = new object();
        static readonly List<string> clicks = new List<string>();
        static readonly Queue<int> choices = new Queue<int>();
        static readonly Queue<string> typed = new Queue<string>();

        public static Color backgroundColor { get; set; }

        // Stand-in only: the next Button/Toggle whose text equals the label acts as clicked.
        public static void click(string label)
        {
            lock (gate) clicks.Add(label ?? "");
        }

        // Stand-in only: the next SelectionGrid returns this index.
        public static void select(int index)
        {
            lock (gate) choices.Enqueue(index);
        }

        // Stand-in only: the next TextField returns this text.
        public static void type(string text)
        {
            lock (gate) typed.Enqueue(text ?? "");
        }

        internal static bool TakeClick(string label)
        {
            string wanted = (label ?? "").Trim();
            lock (gate)
            {
                int i = clicks.FindIndex(c => c.Trim() == wanted);
                if (i < 0) return false;
                clicks.RemoveAt(i);
            }
            return true;
        }

        internal static int TakeChoice(int selected)
        {
            lock (gate)
            {
                if (choices.Count == 0) return selected;
                selected = choices.Dequeue();
            }
            return selected;
        }

        internal static string TakeText(string text)
        {
            lock (gate) return typed.Count == 0 ? text : typed.Dequeue();
        }

        internal static string TextOf(GUIContent content) => content == null ? "" : content.text;

        /// <summary>
        /// Draws nothing and returns true only when a queued click label matches text after
        /// trimming. Unity's Button draws itself and returns true on the frame the user clicks it.
        /// </summary>
        public static bool Button(Rect position, string text) => TakeClick(text);

        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) => TakeChoice(selected);

        public static void Box(Rect position, string text, GUIStyle style) { }

        /// <summary>
        /// Returns scrollPosition unchanged, since nothing can scroll here, whereas Unity returns
        /// the position after the user scrolls.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => scrollPosition;
        public static void EndScrollView() { }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            // The rect comes back unchanged because nothing can be dragged here. Unity returns the
            // window's rect after the user moves it.
            func?.Invoke(id);
            return clientRect;
        }
    }

    public class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.TakeClick(text);

        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) => GUI.TakeClick(GUI.TextOf(content)) ? !value : value;

        public static string TextField(string text, params GUILayoutOption[] options) => GUI.TakeText(text);

        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) => GUI.TakeChoice(selected);

        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }

        public static void Space(float pixels) { }

        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) => GUI.Window(id, screenRect, func, text);

        public static GUILayoutOption Height(float height) => new GUILayoutOption();
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption();
    }

    public sealed class GUILayoutOption { }

    [Serializable]
    public sealed class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    [Serializable]
    public sealed class GUIStyle
    {
        public static implicit operator GUIStyle(string str) => new GUIStyle { name = str };

        public string name { get; set; } = "";
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState onNormal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }

        public override string ToString() => "GUIStyle '" + name + "'";
    }

    [Serializable]
    public class GUIContent
    {
        /// <summary>
        /// The tooltip argument is dropped, whereas Unity's GUIContent keeps it in its tooltip
        /// property.
        /// </summary>
        public GUIContent(string text, string tooltip) { this.text = text; }

        public string text { get; set; } = "";
    }
}
