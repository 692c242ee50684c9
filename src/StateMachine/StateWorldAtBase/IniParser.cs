/*
 * Loads key=value lines from a file into an ordered entry list, lets callers set or remove keys,
 * and writes the list back in the same format, each '#' line becoming the comment of the entry
 * after it.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class IniParser
{
	private const string COMMENT = "#";
	private const char SEPARATOR = '=';

	private class Entry
	{
		public string key;
		public string value;
		public string comment;
	}

	private List<Entry> _entries = new List<Entry>();

	public IniParser(string fileName)
	{
		string comment = null;
		string text = InputOutputString.readFile(fileName);
		foreach (string rawLine in text.Split('\n'))
		{
			// Trimming also strips the '\r' of Windows line endings.
			string line = rawLine.Trim();
			if (line.StartsWith(COMMENT))
			{
				// Only the last comment line before an entry is kept; skipped lines without a key
				// don't clear it.
				comment = line.Substring(COMMENT.Length).Trim();
				continue;
			}
			int separator = line.IndexOf(SEPARATOR);
			// Lines with no '=' or with nothing before it are skipped.
			if (separator <= 0)
			{
				continue;
			}
			// The key ends at the first '=', so 'a = b=c' gives key 'a' and value 'b=c'.
			Set(line.Substring(0, separator).Trim(), line.Substring(separator + 1).Trim(), comment);
			comment = null;
		}
	}

	public void Set(string key, string value, string comment)
	{
		Entry entry = find(key);
		if (entry == null)
		{
			entry = new Entry();
			entry.key = key;
			_entries.Add(entry);
		}
		entry.value = value;
		entry.comment = comment;
	}

	public void Remove(string key)
	{
		Entry entry = find(key);
		if (entry != null)
		{
			_entries.Remove(entry);
		}
	}

	public void saveWithWWW(string fileName)
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < _entries.Count; i++)
		{
			if (!string.IsNullOrEmpty(_entries[i].comment))
			{
				sb.Append(COMMENT).Append(' ').Append(_entries[i].comment).Append('\n');
			}
			sb.Append(_entries[i].key).Append(SEPARATOR).Append(_entries[i].value).Append('\n');
		}
		InputOutputString.saveFile(fileName, sb.ToString());
	}

	private Entry find(string key)
	{
		for (int i = 0; i < _entries.Count; i++)
		{
			if (_entries[i].key == key)
			{
				return _entries[i];
			}
		}
		return null;
	}
}
