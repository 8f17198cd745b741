using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Holds the translations read from Resources/Languages.xml and the language texts are shown in.
/// </summary>
public class LanguageManager
{
	public Language CurrentLanguage = Language.English;

	private Dictionary<string, Translation> translations = new Dictionary<string, Translation>();

	public static LanguageManager Load()
	{
		LanguageManager languageManager = new LanguageManager();
		TextAsset textAsset = Resources.Load<TextAsset>("Languages");
		XmlSerializer serializer = new XmlSerializer(typeof(List<Translation>), new XmlRootAttribute("Translations"));
		using (StringReader reader = new StringReader(textAsset.text))
		{
			foreach (Translation translation in (List<Translation>)serializer.Deserialize(reader))
			{
				languageManager.translations[translation.Key] = translation;
			}
		}
		return languageManager;
	}

	/// <summary>
	/// The text of key in the current language; the key itself when it has no entry.
	/// </summary>
	public string GetString(string key)
	{
		Translation translation;
		if (translations.TryGetValue(key, out translation))
		{
			return translation.GetValue(CurrentLanguage);
		}
		return key;
	}
}
