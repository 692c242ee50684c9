/*
 * Holds localized text rows, keyed by Name, with one column per language. findByNameAndReplaceLbs
 * picks the column for GameInfo's current language, then substitutes placeholder tags, such as
 * those listed in Tags, with caller-supplied values. The TID overload lets enum keys be used
 * directly as row names.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextModel : BaseModel<TextModel>
{
    /// <summary>
    /// Placeholder strings that callers pass as keys in replaceLbs. They are replaced literally by
    /// string.Replace, so the text cells must contain them exactly, angle brackets included.
    /// </summary>
    public static class Tags
    {
		public const string Current = "<current>";
        public const string Count = "<count>";
		public const string Level = "<level>";
        public const string Number = "<number>";
        public const string Subject = "<subject>";
        public const string Node = "<node>";
		public const string Resource = "<resource>";
        public const string NumberToUpdate = "<numberToUpdate>";
        public const string X = "<x>";
        public const string Y = "<y>";
    }

	// data from the Excel columns (must match excel column name)
	public string Name;
	public string EN;
	public string FR;
	public string DE;
	public string ES;
	public string IT;
	public string NL;
	public string NO;
	public string PT;
	public string TR;
	public string JP;
	public string CN;
	public static string findByNameAndReplaceLbs(string name, params KeyValuePair<string, string>[] replaceLbs)
	{
		string result = string.Empty;
		try
		{
			// A language with no case here leaves result as the empty string, and the replacements
			// below then run on that empty string.
			switch (GameInfo.Instance.gameLanguage)
			{
				case GameInfo.Language.EN:
					result = FindByName(name).EN;
					break;
				case GameInfo.Language.FR:
					result = FindByName(name).FR;
					break;
				case GameInfo.Language.DE:
					result = FindByName(name).DE;
					break;
				case GameInfo.Language.ES:
					result = FindByName(name).ES;
					break;
				case GameInfo.Language.IT:
					result = FindByName(name).IT;
					break;
				case GameInfo.Language.NL:
					result = FindByName(name).NL;
					break;
				case GameInfo.Language.NO:
					result = FindByName(name).NO;
					break;
				case GameInfo.Language.PT:
					result = FindByName(name).PT;
					break;
				case GameInfo.Language.TR:
					result = FindByName(name).TR;
					break;
			}

			// Pairs are applied in array order, and each replaces every occurrence of its key,
			// e.g. "Level <level>" with ("<level>", "5") becomes "Level 5".
			for (int ii = 0; ii < replaceLbs.Length; ++ii)
			{
				KeyValuePair<string, string> pair = replaceLbs[ii];
				result = result.Replace(pair.Key.ToString(), pair.Value.ToString());
			}
		}
		catch (System.Exception e)
		{ 
			// Any exception from the lookup or the replacements is logged, and the method returns
			// result as it stood, which is empty if the lookup itself failed.
			Debug.LogError("Name is not in excel: " + name + " -"+e.ToString());
		}
		return result;
	}

	/// <summary>
	/// Uses the enum member's name as the row Name, e.g. TID.TID_SHOP_SHIELD_TEXT looks up the row
	/// named "TID_SHOP_SHIELD_TEXT".
	/// </summary>
	public static string findByNameAndReplaceLbs(TID TIDasName, params KeyValuePair<string, string>[] replaceLbs)
	{
		return TextModel.findByNameAndReplaceLbs(TIDasName.ToString(), replaceLbs);
	}
}
