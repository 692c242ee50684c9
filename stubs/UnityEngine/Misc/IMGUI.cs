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

        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static int depth { get; set; }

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

        /// <summary>
        /// Unity reports a click only from real mouse input, and never on a control while
        /// GUI.enabled is false. Here a label queued by click() counts whatever enabled holds. It
        /// is matched on trimmed text in any queue order, and the first matching control uses up
        /// that queued click.
        /// </summary>
        internal static bool TakeClick(string label)
        {
            string wanted = (label ?? "").Trim();
            lock (gate)
            {
                int i = clicks.FindIndex(c => c.Trim() == wanted);
                if (i < 0) return false;
                clicks.RemoveAt(i);
            }
            changed = true;
            return true;
        }

        internal static int TakeChoice(int selected)
        {
            lock (gate)
            {
                if (choices.Count == 0) return selected;
                selected = choices.Dequeue();
            }
            changed = true;
            return selected;
        }

        /// <summary>
        /// A Unity text field is edited by the user, but here queued text replaces the whole value.
        /// A maxLength of -1 means no cut; with a maxLength of 5, typed "abcdefgh" comes back as
        /// "abcde".
        /// </summary>
        internal static string TakeText(string text, int maxLength)
        {
            lock (gate)
            {
                if (typed.Count == 0) return text;
                text = typed.Dequeue();
            }
            changed = true;
            return maxLength >= 0 && text.Length > maxLength ? text.Substring(0, maxLength) : text;
        }

        internal static string TextOf(GUIContent content) => content == null ? "" : content.text;

        public static bool Button(Rect position, string text) => TakeClick(text);
        public static bool Button(Rect position, GUIContent content) => TakeClick(TextOf(content));
        public static bool Button(Rect position, string text, GUIStyle style) => TakeClick(text);
        public static bool Button(Rect position, GUIContent content, GUIStyle style) => TakeClick(TextOf(content));

        public static bool Toggle(Rect position, bool value, string text) => TakeClick(text) ? !value : value;
        public static bool Toggle(Rect position, bool value, GUIContent content) => TakeClick(TextOf(content)) ? !value : value;
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) => TakeClick(text) ? !value : value;
        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) => TakeClick(TextOf(content)) ? !value : value;

        public static string TextField(Rect position, string text) => TakeText(text, -1);
        public static string TextField(Rect position, string text, int maxLength) => TakeText(text, maxLength);
        public static string TextField(Rect position, string text, GUIStyle style) => TakeText(text, -1);

        /// <summary>
        /// The queued index comes back unchecked, even if it lies outside texts, while in Unity a
        /// click can only pick a shown cell.
        /// </summary>
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) => TakeChoice(selected);
        public static int SelectionGrid(Rect position, int selected, GUIContent[] content, int xCount) => TakeChoice(selected);
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style) => TakeChoice(selected);

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, GUIContent content) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }

        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, GUIContent content) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { }

        /// <summary>
        /// Returns scrollPosition unchanged, so the view never scrolls here, while Unity returns it
        /// moved by scrollbar or wheel input.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => scrollPosition;
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) => scrollPosition;
        public static void EndScrollView() { }
        public static void EndScrollView(bool handleScrollWheel) { }


        /// <summary>
        /// Unity runs the window function later in the frame and can hand back a rectangle moved by
        /// dragging; here func runs at once inside this call and clientRect is returned unchanged.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            func?.Invoke(id);
            return clientRect;
        }
        public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content) => Window(id, clientRect, func, TextOf(content));
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) => Window(id, clientRect, func, text);
        public static void DragWindow() { }
        public static void DragWindow(Rect position) { }
    }

    public class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.TakeClick(text);
        public static bool Button(GUIContent content, params GUILayoutOption[] options) => GUI.TakeClick(GUI.TextOf(content));
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.TakeClick(text);
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUI.TakeClick(GUI.TextOf(content));

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => GUI.TakeClick(text) ? !value : value;
        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) => GUI.TakeClick(GUI.TextOf(content)) ? !value : value;
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) => GUI.TakeClick(text) ? !value : value;
        public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUI.TakeClick(GUI.TextOf(content)) ? !value : value;

        public static string TextField(string text, params GUILayoutOption[] options) => GUI.TakeText(text, -1);
        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) => GUI.TakeText(text, maxLength);
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.TakeText(text, -1);

        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) => GUI.TakeChoice(selected);
        public static int SelectionGrid(int selected, GUIContent[] content, int xCount, params GUILayoutOption[] options) => GUI.TakeChoice(selected);

        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { }

        public static void Box(string text, params GUILayoutOption[] options) { }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { }

        public static void Space(float pixels) { }

        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) => GUI.Window(id, screenRect, func, text);
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, GUIContent content, params GUILayoutOption[] options) => GUI.Window(id, screenRect, func, content);
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Window(id, screenRect, func, text);

        public static GUILayoutOption Width(float width) => new GUILayoutOption(GUILayoutOption.Type.fixedWidth, width);
        public static GUILayoutOption Height(float height) => new GUILayoutOption(GUILayoutOption.Type.fixedHeight, height);
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption(GUILayoutOption.Type.stretchWidth, expand);
    }

    public sealed class GUILayoutOption
    {
        internal enum Type { fixedWidth, fixedHeight, minWidth, maxWidth, minHeight, maxHeight, stretchWidth, stretchHeight }

        internal readonly Type type;
        internal readonly object value;

        internal GUILayoutOption(Type type, object value) { this.type = type; this.value = value; }
    }

    [Serializable]
    public sealed class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    [Serializable]
    public sealed class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            wordWrap = other.wordWrap;
            richText = other.richText;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
            stretchWidth = other.stretchWidth;
            stretchHeight = other.stretchHeight;
            normal = Copy(other.normal); onNormal = Copy(other.onNormal);
            hover = Copy(other.hover); onHover = Copy(other.onHover);
            active = Copy(other.active); onActive = Copy(other.onActive);
            focused = Copy(other.focused); onFocused = Copy(other.onFocused);
        }

        static GUIStyleState Copy(GUIStyleState s) => new GUIStyleState { textColor = s.textColor };

        public static GUIStyle none => new GUIStyle { name = "none" };
        /// <summary>
        /// Unity looks a style name up in the current skin; here a new blank style carries only the
        /// name, so none of a skin's settings come with it.
        /// </summary>
        public static implicit operator GUIStyle(string str) => new GUIStyle { name = str };

        public string name { get; set; } = "";
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState onNormal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState onHover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public GUIStyleState onActive { get; set; } = new GUIStyleState();
        public GUIStyleState focused { get; set; } = new GUIStyleState();
        public GUIStyleState onFocused { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public bool stretchWidth { get; set; } = true;
        public bool stretchHeight { get; set; }

        public override string ToString() => "GUIStyle '" + name + "'";
    }

    [Serializable]
    public class GUIContent
    {
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(GUIContent src) { text = src.text; tooltip = src.tooltip; }

        public static GUIContent none => new GUIContent("");

        public string text { get; set; } = "";
        public string tooltip { get; set; } = "";
    }
}
