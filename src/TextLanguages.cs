/*
 * Localizes a UI Text or, failing that, a TextMesh: the text typed into the component is the
 * lookup key, and text and font are refreshed whenever LanguageMenu raises OnLanguageChanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextLanguages : MonoBehaviour {
	Text textComponent;
	TextMesh textMesh;

	string languageKey;

	Font originalFont;
	
	void Start () 
	{
		textComponent = gameObject.GetComponent<Text>();

		if (textComponent) 
		{
			originalFont = textComponent.font;
			// The key is read only once; after the next line the component holds the translated
			// string, so the key survives only in languageKey.
			languageKey = textComponent.text;
			textComponent.text = DataManagement.dataManagement.languageManager.GetString(languageKey);
			textComponent.font = ChangeFont();
		}
		else
		{
			textMesh = gameObject.GetComponent<TextMesh>();

			if (textMesh) 
			{
				originalFont = textMesh.font;
				languageKey = textMesh.text;
				textMesh.text = DataManagement.dataManagement.languageManager.GetString(languageKey);
				textMesh.font = ChangeFont();
				// The MeshRenderer is given the new font's material so the TextMesh draws its
				// glyphs from the swapped font.
				GetComponent<MeshRenderer>().material = textMesh.font.material;
			}
		}

		LanguageMenu.OnLanguageChanged += OnLanguageChanged;
	}

	void OnDestroy()
	{
		LanguageMenu.OnLanguageChanged -= OnLanguageChanged;
	}

	void OnLanguageChanged()
	{
		if (textComponent)
		{
			textComponent.text = DataManagement.dataManagement.languageManager.GetString(languageKey);
			textComponent.font = ChangeFont();
		}
		else if (textMesh)
		{
			textMesh.text = DataManagement.dataManagement.languageManager.GetString(languageKey);
			textMesh.font = ChangeFont();
			GetComponent<MeshRenderer>().material = textMesh.font.material;
		}
	}

	Font ChangeFont()
	{
		// Chinese and Japanese load the fallback font from Resources on each call; every other
		// language gets back the font the component started with.
		if (DataManagement.dataManagement.languageManager.CurrentLanguage == Language.ChineseSimplified || DataManagement.dataManagement.languageManager.CurrentLanguage == Language.ChineseTraditional || DataManagement.dataManagement.languageManager.CurrentLanguage == Language.Japanese) 
		{
			return Resources.Load("Fonts/DroidSansFallback") as Font;
		}
		else 
		{
			return originalFont;
		}
	}
}
