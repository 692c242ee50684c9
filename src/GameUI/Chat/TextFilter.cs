/*
 * Censors chat text by replacing each listed whole word with asterisks of the same length,
 * ignoring case. The words come from a resource text file with one word per line, and blank lines
 * are skipped.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class TextFilter
{
    private const string BAD_WORDS_PATH = "text_filter/bad_words";
    private const char HIDDEN_LETTER = '*';

    private Regex _badWords;

    public TextFilter()
    {
        List<string> words = new List<string>();
        TextAsset badWords = Resources.Load<TextAsset>(BAD_WORDS_PATH);
        foreach (string line in badWords.text.Split('\n'))
        {
            string word = line.Trim();
            if (word.Length > 0)
            {
                words.Add(Regex.Escape(word));
            }
        }
        // Escaped words are joined into one alternation bounded by \b, so a listed word inside a
        // longer word is left alone.
        _badWords = new Regex(@"\b(" + string.Join("|", words.ToArray()) + @")\b", RegexOptions.IgnoreCase);
    }

    public string replaceBadWordsIfNecesary(string text)
    {
        return _badWords.Replace(text, hideWord);
    }

    private string hideWord(Match badWord)
    {
        return new string(HIDDEN_LETTER, badWord.Length);
    }
}
