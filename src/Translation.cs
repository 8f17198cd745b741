/*
 * One row of the translation table: an XML-serialized key plus one string per language, with
 * GetValue picking the string for a Language value.
 */
using System.Xml.Serialization;

public class Translation
{
	/// <summary>
	/// Each field maps to an XML attribute of the same name, so renaming an attribute string stops
	/// existing data from loading into that field.
	/// </summary>
	[XmlAttribute("Key")] 				public string Key;
	[XmlAttribute("English")] 			public string English;
	[XmlAttribute("Spanish")] 			public string Spanish;
	[XmlAttribute("Dutch")] 			public string Dutch;
	[XmlAttribute("French")] 			public string French;
	[XmlAttribute("Italian")] 			public string Italian;
	[XmlAttribute("ChineseSimplified")] 	public string ChineseSimplified;
	[XmlAttribute("ChineseTraditional")] 	public string ChineseTraditional;
	[XmlAttribute("Japanese")] 			public string Japanese;
	[XmlAttribute("Korean")] 				public string Korean;
	[XmlAttribute("Russian")] 			public string Russian;
	[XmlAttribute("Turkish")] 			public string Turkish;
	[XmlAttribute("Portuguese")] 		public string Portuguese;
	
	/// <summary>
	/// XmlSerializer needs this parameterless constructor; any attribute missing from the XML
	/// leaves its field at the default set here.
	/// </summary>
	public Translation() 
	{
		Key = "New Key";
		English = string.Empty;
		Spanish = string.Empty;
		Dutch = string.Empty;
		French = string.Empty;
		Italian = string.Empty;
		ChineseSimplified = string.Empty;
		ChineseTraditional = string.Empty;
		Japanese = string.Empty;
		Korean = string.Empty;
		Russian = string.Empty;
		Turkish = string.Empty;
		Portuguese = string.Empty;
	}
	
	public string GetValue(Language language)
	{
		switch (language) 
		{
			case Language.English: 				return English;
			case Language.Spanish: 				return Spanish;
			case Language.Dutch: 				return Dutch;
			case Language.French: 				return French;
			case Language.Italian: 				return Italian;
			case Language.ChineseSimplified: 	return ChineseSimplified;
			case Language.ChineseTraditional: 	return ChineseTraditional;
			case Language.Japanese: 				return Japanese;
			case Language.Korean: 				return Korean;
			case Language.Russian: 				return Russian;
			case Language.Turkish: 				return Turkish;
			case Language.Portuguese: 			return Portuguese;
			// Only Language values not listed above fall back to English; an empty translation for
			// a listed language is returned as it is, with no fallback.
			default: 							return English;
		}
	}
}
