// Stand-in for TextMesh Pro's TMPro.TMP_FontAsset: a font that has every printable character.
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        public bool HasCharacter(char c)
        {
            // Line breaks and tab count as present, though they are control characters.
            if (c == '\n' || c == '\r' || c == '\t') return true;
            return !char.IsControl(c);
        }

        public bool HasCharacters(string text, out List<char> missingCharacters)
        {
            missingCharacters = new List<char>();
            if (text == null) return false;
            foreach (char c in text)
                if (!HasCharacter(c) && !missingCharacters.Contains(c)) missingCharacters.Add(c);
            return missingCharacters.Count == 0;
        }
    }
}
