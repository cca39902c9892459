/*
 * Fills the table once, on the first call: a line counts only with an integer id before a tab, a
 * later duplicate id wins, and an unknown id gives an empty string. If the text does not load, the
 * table stays empty for good.
 */
using System.Collections.Generic;

/// 문자열 표: Resources/texts/strings 의 "번호<TAB>문자열" 줄을 읽는다
public static class Text
{
	private const string TEXT_NAME = "strings";

	private static Dictionary<int, string> _strings = null;

	public static void Initialise()
	{
		if (_strings != null) return;

		_strings = new Dictionary<int, string>();
		string text = Loader.LoadText(TEXT_NAME);
		if (text == null) return;

		foreach (string line in text.Split('\n'))
		{
			int tab = line.IndexOf('\t');
			int id;
			if (tab < 0 || !int.TryParse(line.Substring(0, tab), out id)) continue;
			_strings[id] = line.Substring(tab + 1).TrimEnd('\r');
		}
	}

	public static string GetString(int id)
	{
		Initialise();

		string text;
		return _strings.TryGetValue(id, out text) ? text : string.Empty;
	}
}
