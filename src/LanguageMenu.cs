using UnityEngine;

/// <summary>
/// The language list in settings. Each language button calls ChangeLanguage with its Language
/// value; every TextLanguages text retranslates through OnLanguageChanged.
/// </summary>
public class LanguageMenu : MonoBehaviour
{
	public delegate void LanguageAction();
	public static event LanguageAction OnLanguageChanged;

	public void ChangeLanguage(int language)
	{
		DataManagement.dataManagement.languageManager.CurrentLanguage = (Language)language;
		DataManagement.dataManagement.SaveData();
		if (OnLanguageChanged != null)
		{
			OnLanguageChanged();
		}
	}
}
