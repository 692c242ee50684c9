/// <summary>
/// Picks the pool and renderer; only `IMAGE` draws a sprite.
/// </summary>
public enum FloatingElementType
{
    TEXT,
    CRITICAL_TEXT,
    IMAGE
}
