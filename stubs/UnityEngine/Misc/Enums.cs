// Stand-in for Unity's enums KeyCode, RuntimePlatform, TouchPhase and FontStyle, with Unity's values.
namespace UnityEngine
{
    public enum KeyCode
    {
        Return = 13, Escape = 27, Space = 32, Comma = 44, Period = 46, T = 116, LeftControl = 306
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        Android = 11
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public enum FontStyle
    {
        Bold = 1
    }
}
