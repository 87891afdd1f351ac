/*
 * Wraps the SmartLocalization LanguageManager in static helpers that list the supported language
 * codes for a language button, map the device language to a supported code, switch the current
 * language and fetch translated strings. Only initLanguages fills language_manager, so it must run
 * before getSystemLanguage, setLanguage, getText or getTextNormal. For Arabic and Hebrew, getText
 * reshapes the text with ArabicFixer, while getTextNormal always returns it unchanged.
 */
using UnityEngine;
using SmartLocalization;
using ArabicSupport;
using System.Collections.Generic;

using UILabel = UnityEngine.UI.Text;

public class Localization : MonoBehaviour 
{
	#region Variables

	/// <summary>
	/// The reference to the LanguageManager instance.
	/// </summary>
	static private LanguageManager language_manager;
 
	/// <summary>
	/// This is the sentinel for "no language chosen": setLanguage treats it like null and switches
	/// to the supported system language, or to "en".
	/// </summary>
	public static string NO_SET_LANGUAGE="NONE";
	#endregion
	
	#region Functions

	//Initialization
	void Start()
	{
	}

	void OnChangeLanguage(LanguageManager thisLanguageMnager)
	{
	}
	
	/// <summary>
	/// Function called when the attached GameObject is destroyed.
	/// </summary>
	void OnDestroy()
	{
		//Unsubscribe the OnChangeLanguage function from SmartLocalization
		if(LanguageManager.HasInstance)
		{
			LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
		}
	}
	public static void initLanguages(MultiImageButton but)
	{
		if (language_manager == null) 
		{
			language_manager = LanguageManager.Instance;
		}
		List<string>ar=new List<string>();
		List<SmartCultureInfo> lang=language_manager.GetSupportedLanguages();
		foreach(SmartCultureInfo info in lang)
			ar.Add(info.languageCode);
		// This uses Unity's object truth test, so a destroyed button is skipped just like a null
		// one, while the manager stays cached either way.
		if(but)
			but.CreateArraySprite(ar);
	}
	public static string getSystemLanguage()
	{
		string sys=Application.systemLanguage.ToString ();
		List<SmartCultureInfo> lang=language_manager.GetSupportedLanguages();
		for (int i = 0; i < lang.Count; i++) 
		{
			// Unity's SystemLanguage enum name is compared with each culture's englishName, and
			// the first match's languageCode is returned.
			if (lang [i].englishName == sys)
				return lang [i].languageCode;
		}
		// An unsupported device language falls back to "en", as in setLanguage.
		SmartCultureInfo info = language_manager.GetSupportedSystemLanguage ();
		return info != null ? info.languageCode : "en";
	}
	public static void setLanguage(string lang)
	{
		if (lang == null || lang==NO_SET_LANGUAGE) 
		{
			SmartCultureInfo cinfo = language_manager.GetSupportedSystemLanguage ();
			if (cinfo != null)
				lang = cinfo.languageCode;
			else
				lang = "en";
		}
		language_manager.ChangeLanguage (lang);
	}
	public static string getText(string idx)
	{
		// Both codes are read from the currently loaded culture, so the reshaping follows whatever
		// language setLanguage loaded last.
		if (language_manager.CurrentlyLoadedCulture.languageCode == "ar" || language_manager.CurrentlyLoadedCulture.languageCode == "he") 
		{
			string ar=ArabicFixer.Fix(language_manager.GetTextValue (idx),true,true);
			return ar;
		}
		return language_manager.GetTextValue (idx);
	}
	public static string getTextNormal(string idx)
	{
		return language_manager.GetTextValue (idx);
	}
	#endregion
}
