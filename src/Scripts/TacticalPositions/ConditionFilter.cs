/**
 * Conditions a point must satisfy to be taken by a Query.
 * The Side bits of "sides_from_attentionTarget" are merged in as they are (Side starts at 0x0002).
 */
[System.Flags]
public enum ConditionFilter : short
{
    none = 0x0000,
    empty_for_puppet = 0x0001
}
