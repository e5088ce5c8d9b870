/*
 * Shows a random localised string picked from a run of consecutive ContentKey entries, picking
 * again on each language change, content reload or Randomise call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CMSRandomTextSwapper : MonoBehaviour
{
	public string RandomStart;
	public int RandomStartIndex;
	public string RandomEnd;
	public int RandomEndIndex;
	
	Text _textMesh;
	ICMS _cmsProxy;
	
	void Awake()
	{
		_textMesh = GetComponent<Text>();
		_cmsProxy = Brararia.Services.CMS;
	}
	
	void Start()
	{
		_cmsProxy.OnLanguageChanged += HandleOnLanguageChanged;
		_cmsProxy.OnLanguageDataLoaded += HandleOnLanguageChanged;

		HandleOnLanguageChanged(_cmsProxy, _cmsProxy.GetCurrentLanguage());
	}

	void OnDestroy()
	{
		_cmsProxy.OnLanguageChanged -= HandleOnLanguageChanged;
		_cmsProxy.OnLanguageDataLoaded -= HandleOnLanguageChanged;
	}

	public void Randomise()
	{
		HandleOnLanguageChanged(_cmsProxy, _cmsProxy.GetCurrentLanguage());
	}

	void HandleOnLanguageChanged(ICMS sender, CMSConstants.Language language)
	{
		UpdateText(sender);
	}

	void UpdateText(ICMS sender)
	{
		_textMesh.text = sender.GetLocalisedString(GetRandomKeyBetweenRange(sender));
	}
	
	private string GetRandomKeyBetweenRange(ICMS sender)
	{
		var list = new List<string>(System.Enum.GetNames(typeof(CMSConstants.ContentKey)));

		int startIndex = list.IndexOf(RandomStart);
		// The run starts at RandomStart and its length is the number stored as text under the
		// RandomEnd key, e.g. start index 10 and length 3 give endIndex 12.
		int endIndex = startIndex+int.Parse(sender.GetLocalisedString(RandomEnd)) - 1;

		int length = endIndex - startIndex;
		// Integer Random.Range excludes its upper bound, so length + 1 yields 0 to 2 here,
		// choosing any of indices 10 to 12.
		int rand = Random.Range(0, length + 1);
		return list[startIndex + rand];
	}
}
