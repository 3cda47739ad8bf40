/*
 * Button that holds the SystemLanguage it stands for, English by default.
 */
using UnityEngine;

public class LanguageButton : Button {
	
	public SystemLanguage language = SystemLanguage.English;
}
