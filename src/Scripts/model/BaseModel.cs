/*
 * Loads a table of model objects for each subclass T on first use, then answers lookups by name,
 * by TID or by any public field. load splits the CSV with a small quote-aware reader and fills the
 * public fields named in the header through reflection. It groups the rows into level lists keyed
 * by name, then runs a static OnLoadComplete on T if one is declared. The TID index and the
 * per-column indexes are built lazily from the name index, and each is rebuilt when the number of
 * names changes. All cached state is static per closed generic type, so each model class keeps its
 * own tables.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

// One object per row of Resources/cvs1/<class>.csv; consecutive rows with the same Name (or an empty one) are its levels 1..n.
public class BaseModel<T> where T : BaseModel<T>
{
	private const string NAME_COLUMN = "Name";
	private const string TID_COLUMN = "TID";

	public int Level;

	private static bool _loaded;
	/// <summary>
	/// Keyed first by column name, then by cell text. The "Name" entry is the primary index, and
	/// every other index is derived from it.
	/// </summary>
	private static IDictionary<string, IDictionary<string, List<T>>> _cacheSeqLevels;
	/// <summary>
	/// For each derived column index, this holds the number of names at the time it was built; a
	/// mismatch triggers a rebuild.
	/// </summary>
	private static IDictionary<string, int> _cacheSeqLevelsNames;
	private static IDictionary<TID, List<T>> _levelsByTID;
	/// <summary>
	/// The same staleness check, applied to the TID index.
	/// </summary>
	private static int _levelsByTIDNames;

	protected static IDictionary<string, IDictionary<string, List<T>>> cacheSeqLevels {
		get {
			load();
			return _cacheSeqLevels;
		}
	}

	public static void load() {
		if (_loaded)
			return;
		// The flag is set before reading, so a query made during loading, for example from
		// OnLoadComplete, does not start a second load.
		_loaded = true;

		IDictionary<string, List<T>> byName = new Dictionary<string, List<T>>();
		_cacheSeqLevels = new Dictionary<string, IDictionary<string, List<T>>>();
		_cacheSeqLevels.Add(NAME_COLUMN, byName);
		_cacheSeqLevelsNames = new Dictionary<string, int>();
		_levelsByTID = null;

		TextAsset csv = Resources.Load<TextAsset>(ResourcePaths.csv + ResourcePaths.pathSeparator + typeof(T).Name);
		// A missing CSV leaves the indexes empty, so every query returns null or an empty list.
		if (csv != null)
			readRows(csv.text, byName);

		// Because of DeclaredOnly and the empty parameter list, only a parameterless static
		// OnLoadComplete declared on T itself runs, whether public or not.
		MethodInfo onLoadComplete = typeof(T).GetMethod("OnLoadComplete", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
		if (onLoadComplete != null)
			onLoadComplete.Invoke(null, null);
	}

	#region QUERIES

	public static T getByTID(TID tid, int level = 1) {
		return levelOf(levelsOfTID(tid), level);
	}

	public static T FindByName(string name, int level = 1) {
		List<T> levels;
		// An unknown name yields null, while a null name throws from the dictionary lookup.
		cacheSeqLevels[NAME_COLUMN].TryGetValue(name, out levels);
		return levelOf(levels, level);
	}

	public static T findByProperty(string column, string value, int level = 1) {
		return levelOf(rowsWith(column, value), level);
	}

	public static List<T> FindAllByProperty(string column, string value) {
		List<T> rows = rowsWith(column, value);
		// The result is a copy, so a caller can change it without touching the cache.
		return rows == null ? new List<T>() : new List<T>(rows);
	}

	public static List<T> getAllExcelRows() {
		List<T> rows = new List<T>();
		foreach (List<T> levels in cacheSeqLevels[NAME_COLUMN].Values)
			rows.AddRange(levels);
		return rows;
	}

	public static List<T> getAllExcelRowsFirstLevel() {
		List<T> rows = new List<T>();
		foreach (List<T> levels in cacheSeqLevels[NAME_COLUMN].Values)
			if (levels.Count > 0)
				rows.Add(levels[0]);
		return rows;
	}

	public static List<T> getAllLevelsByTID(TID tid) {
		List<T> levels = levelsOfTID(tid);
		return levels == null ? new List<T>() : new List<T>(levels);
	}

	public static int getLevelCount(TID tid) {
		List<T> levels = levelsOfTID(tid);
		return levels == null ? 0 : levels.Count;
	}

	public static bool isUniqueLevel(TID tid) {
		return getLevelCount(tid) == 1;
	}

	public static T getBMFirstLevel(TID tid) {
		return getByTID(tid, 1);
	}

	public static T getBMLastLevel(TID tid) {
		// For an unknown TID the count is 0, so levelOf returns null.
		return getByTID(tid, getLevelCount(tid));
	}

	public T getBMNextLevel(TID tid) {
		// Looks up the given TID one level above this row's Level; past the last level the result
		// is null.
		return getByTID(tid, Level + 1);
	}

	public static IList<object> getPropertyColumn(string column) {
		// Only public instance fields are read; an unknown column gives null rather than an empty
		// list.
		FieldInfo field = typeof(T).GetField(column, BindingFlags.Public | BindingFlags.Instance);
		if (field == null)
			return null;
		List<T> rows = getAllExcelRows();
		IList<object> values = new List<object>(rows.Count);
		for (int i = 0; i < rows.Count; i++)
			values.Add(field.GetValue(rows[i]));
		return values;
	}

	private static T levelOf(List<T> levels, int level) {
		// Levels are 1-based. With three levels, level 3 returns levels[2], while 0, a negative
		// level or 4 returns null.
		if (levels == null || level < 1 || level > levels.Count)
			return null;
		return levels[level - 1];
	}

	private static List<T> levelsOfTID(TID tid) {
		IDictionary<string, List<T>> byName = cacheSeqLevels[NAME_COLUMN];
		// The index is built on first use and rebuilt whenever the count of names changes.
		if (_levelsByTID == null || _levelsByTIDNames != byName.Count) {
			_levelsByTID = new Dictionary<TID, List<T>>();
			_levelsByTIDNames = byName.Count;
			FieldInfo tidField = typeof(T).GetField(TID_COLUMN, BindingFlags.Public | BindingFlags.Instance);
			// If T has no public TID field of type TID, the index stays empty and every TID lookup
			// gives null.
			if (tidField != null && tidField.FieldType == typeof(TID)) {
				foreach (List<T> levels in byName.Values) {
					if (levels.Count == 0)
						continue;
					// Each name's TID is read from its first level. When two names share a TID,
					// the first one enumerated wins.
					TID rowTID = (TID)tidField.GetValue(levels[0]);
					if (!_levelsByTID.ContainsKey(rowTID))
						_levelsByTID.Add(rowTID, levels);
				}
			}
		}
		List<T> result;
		_levelsByTID.TryGetValue(tid, out result);
		return result;
	}

	private static List<T> rowsWith(string column, string value) {
		IDictionary<string, List<T>> byName = cacheSeqLevels[NAME_COLUMN];
		IDictionary<string, List<T>> index = byName;
		// The "Name" column uses the primary index directly.
		if (column != NAME_COLUMN) {
			int names;
			if (!_cacheSeqLevels.TryGetValue(column, out index) || !_cacheSeqLevelsNames.TryGetValue(column, out names) || names != byName.Count) {
				FieldInfo field = typeof(T).GetField(column, BindingFlags.Public | BindingFlags.Instance);
				// For an unknown column, nothing is cached and null is returned.
				if (field == null)
					return null;
				index = new Dictionary<string, List<T>>();
				foreach (T row in getAllExcelRows()) {
					// Keys are the field values as invariant-culture text, with null becoming an
					// empty string. A lookup value must use that form: 1.5 becomes "1.5", true
					// becomes "True", and an enum becomes its name.
					string key = Convert.ToString(field.GetValue(row), CultureInfo.InvariantCulture) ?? string.Empty;
					List<T> rows;
					if (!index.TryGetValue(key, out rows)) {
						rows = new List<T>();
						index.Add(key, rows);
					}
					// Every level of every name is listed, not only first levels.
					rows.Add(row);
				}
				_cacheSeqLevels[column] = index;
				_cacheSeqLevelsNames[column] = byName.Count;
			}
		}
		List<T> result;
		index.TryGetValue(value, out result);
		return result;
	}

	#endregion

	#region CSV

	private static void readRows(string text, IDictionary<string, List<T>> byName) {
		List<List<string>> table = splitCSV(text);
		if (table.Count == 0)
			return;

		List<string> header = table[0];
		// Header names are trimmed. A column whose name matches no public instance field keeps a
		// null entry and is skipped.
		FieldInfo[] fields = new FieldInfo[header.Count];
		int nameColumn = -1;
		for (int c = 0; c < header.Count; c++) {
			string column = header[c].Trim();
			fields[c] = typeof(T).GetField(column, BindingFlags.Public | BindingFlags.Instance);
			if (column == NAME_COLUMN)
				nameColumn = c;
		}
		FieldInfo nameField = typeof(T).GetField(NAME_COLUMN, BindingFlags.Public | BindingFlags.Instance);
		// The inherited name is written back only when Name is a string field.
		if (nameField != null && nameField.FieldType != typeof(string))
			nameField = null;

		string lastName = null;
		for (int r = 1; r < table.Count; r++) {
			List<string> cells = table[r];
			// A blank line splits into a single empty cell and is skipped.
			if (cells.Count == 1 && cells[0].Length == 0)
				continue;

			T model = (T)Activator.CreateInstance(typeof(T));
			// Cells beyond the header are ignored, and missing trailing cells leave the field
			// defaults.
			for (int c = 0; c < cells.Count && c < fields.Length; c++) {
				if (fields[c] == null)
					continue;
				try {
					object value = parseCell(fields[c].FieldType, cells[c]);
					if (value != null)
						fields[c].SetValue(model, value);
				} catch (Exception e) {
					// Rows are reported 1-based, counting the header as row 1; table index 1 is
					// reported as row 2.
					throw new FormatException(typeof(T).Name + ".csv row " + (r + 1) + " column " + header[c] + ": cannot read '" + cells[c] + "' as " + fields[c].FieldType.Name, e);
				}
			}

			// The name is used untrimmed, so " Archer" and "Archer" are different keys.
			string name = nameColumn >= 0 && nameColumn < cells.Count ? cells[nameColumn] : string.Empty;
			// A blank name takes the previous row's name, so the row becomes that name's next
			// level. A blank first row keeps the empty key.
			if (name.Length == 0 && lastName != null) {
				name = lastName;
				if (nameField != null)
					nameField.SetValue(model, name);
			}

			List<T> levels;
			// Grouping is by key alone: a later row repeating an earlier name, even after other
			// names, is appended as that name's next level.
			if (!byName.TryGetValue(name, out levels)) {
				levels = new List<T>();
				byName.Add(name, levels);
			}
			levels.Add(model);
			// The level is the row's 1-based position in its name's list.
			model.Level = levels.Count;
			lastName = name;
		}
	}

	// null for an empty cell of a non-string field (keeps the default)
	private static object parseCell(Type type, string cell) {
		// Strings are kept as they are, untrimmed, and an empty cell stores an empty string.
		if (type == typeof(string))
			return cell;
		cell = cell.Trim();
		if (cell.Length == 0)
			return null;
		if (type == typeof(int))
			return int.Parse(cell, NumberStyles.Integer, CultureInfo.InvariantCulture);
		if (type == typeof(float))
			return float.Parse(cell, NumberStyles.Float, CultureInfo.InvariantCulture);
		if (type == typeof(bool)) {
			if (cell == "1")
				return true;
			if (cell == "0")
				return false;
			// Apart from "1" and "0", only true or false in any letter case is accepted.
			return bool.Parse(cell);
		}
		if (type.IsEnum)
			return Enum.Parse(type, cell);
		if (type == typeof(long))
			return long.Parse(cell, NumberStyles.Integer, CultureInfo.InvariantCulture);
		if (type == typeof(double))
			return double.Parse(cell, NumberStyles.Float, CultureInfo.InvariantCulture);
		// Any other type goes through Convert.ChangeType; a failure throws and readRows wraps it
		// with the row and column.
		return Convert.ChangeType(cell, type, CultureInfo.InvariantCulture);
	}

	// a cell may be quoted: commas, line breaks and doubled "" inside are literal
	private static List<List<string>> splitCSV(string text) {
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool quoted = false;
		// pending records that the current row has seen a character since the last line break. A
		// text without a final newline still yields its last row, while a final newline adds no
		// empty row.
		bool pending = false;
		for (int i = 0; i < text.Length; i++) {
			char ch = text[i];
			pending = true;
			if (quoted) {
				if (ch != '"')
					cell.Append(ch);
				else if (i + 1 < text.Length && text[i + 1] == '"') {
					cell.Append('"');
					i++;
				} else
					quoted = false;
			} else if (ch == '"' && cell.Length == 0) {
				quoted = true;
			} else if (ch == ',') {
				row.Add(cell.ToString());
				cell.Length = 0;
			} else if (ch == '\r' || ch == '\n') {
				// CR LF counts as a single break, and a lone CR or a lone LF also ends a row.
				if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
					i++;
				row.Add(cell.ToString());
				cell.Length = 0;
				rows.Add(row);
				row = new List<string>();
				pending = false;
			} else {
				cell.Append(ch);
			}
		}
		if (pending) {
			row.Add(cell.ToString());
			rows.Add(row);
		}
		return rows;
	}

	#endregion
}
