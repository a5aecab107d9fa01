using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

// The game's texts in the chosen language. A text is found by its key (Get) or by the MD5 of its upper-case
// English form (GetMD5); a text the language does not have stays as it is. English is the source.
public static class Language
{
	static readonly string[] source = { "WHEAT", "CORN", "RAPE", "GRASS", "HAY", "STRAW", "MILK", "Instant", "BARN" };

	static readonly Dictionary<string, string[]> translations = new Dictionary<string, string[]> {
		{ "en", new string[0] },
		{ "pl", new[] { "PSZENICA", "KUKURYDZA", "RZEPAK", "TRAWA", "SIANO", "SŁOMA", "MLEKO", "Natychmiast", "STODOŁA" } },
		{ "de", new[] { "WEIZEN", "MAIS", "RAPS", "GRAS", "HEU", "STROH", "MILCH", "Sofort", "SCHEUNE" } },
		{ "fr", new[] { "BLÉ", "MAÏS", "COLZA", "HERBE", "FOIN", "PAILLE", "LAIT", "Immédiat", "GRANGE" } },
		{ "es", new[] { "TRIGO", "MAÍZ", "COLZA", "HIERBA", "HENO", "PAJA", "LECHE", "Inmediato", "GRANERO" } },
		{ "it", new[] { "GRANO", "MAIS", "COLZA", "ERBA", "FIENO", "PAGLIA", "LATTE", "Immediato", "FIENILE" } },
		{ "pt", new[] { "TRIGO", "MILHO", "COLZA", "ERVA", "FENO", "PALHA", "LEITE", "Imediato", "CELEIRO" } },
		{ "ru", new[] { "ПШЕНИЦА", "КУКУРУЗА", "РАПС", "ТРАВА", "СЕНО", "СОЛОМА", "МОЛОКО", "Мгновенно", "АМБАР" } }
	};

	static string current;
	static readonly Dictionary<string, string> byKey = new Dictionary<string, string>();
	static readonly Dictionary<string, string> byMD5 = new Dictionary<string, string>();

	// Switches to the language of that code (en, pl, de, fr, es, it, pt, ru) and refreshes every shown text.
	public static bool SwitchLanguage(string code)
	{
		if (code == null || !translations.ContainsKey(code.ToLower())) return false;
		Load(code.ToLower());
		foreach (TextLocalization text in UnityEngine.Object.FindObjectsOfType<TextLocalization>()) {
			text.Refresh();
		}
		return true;
	}

	public static string Get(string key)
	{
		string text;
		Init();
		return byKey.TryGetValue(key, out text) ? text : key;
	}

	public static string GetMD5(string upperCasedText)
	{
		string text;
		Init();
		return byMD5.TryGetValue(Hash(upperCasedText), out text) ? text : upperCasedText;
	}

	// The language chosen last time, English the first time.
	static void Init()
	{
		if (current != null) return;
		string saved = PlayerPrefs.GetString("UserSelectedLanguage", "en").ToLower();
		Load(translations.ContainsKey(saved) ? saved : "en");
	}

	static void Load(string code)
	{
		current = code;
		byKey.Clear();
		byMD5.Clear();
		string[] texts = translations[code];
		for (int i = 0; i < texts.Length; i++) {
			byKey[source[i]] = texts[i];
			byMD5[Hash(source[i].ToUpper())] = texts[i];
		}
	}

	static string Hash(string text)
	{
		using (MD5 md5 = MD5.Create()) {
			return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower();
		}
	}
}
