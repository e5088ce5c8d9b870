/*
 * Content service contract that raises events when language data or config loads and when the
 * language changes. It serves config sheets, levels and achievements, switches language, and looks
 * up localised strings by text or enum key, optionally for a given language.
 */
using UnityEngine;
using System.Collections.Generic;

public delegate void ContentEvent(ICMS sender, CMSConstants.Language language);
public delegate void ConfigEvent(ICMS sender);

public interface ICMS
{		
	event ContentEvent OnLanguageDataLoaded;
	event ContentEvent OnLanguageChanged;
	event ConfigEvent OnConfigDataLoaded;
	void RefreshContentDuringRuntime();
	AllConfigSheets GetAllConfigSheetsVOs();

	List<LevelVO> GetLevels();
	List<AchievementsVO> GetAchievements();

	CMSConstants.Language GetCurrentLanguage();
	void SetCurrentLanguage(CMSConstants.Language newCurrentLanguage);
	void NextLanguage();


	string GetLocalisedString(string key);
	string GetLocalisedString(CMSConstants.ContentKey key);
	string GetLocalisedString(CMSConstants.ContentKey key, CMSConstants.Language language);

	bool KeyExists(string key);

	string ParseStringColourFormatting(string content);		
}
