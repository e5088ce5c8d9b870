/*
 * Shows localised text on the Text component beside it and redraws it whenever the CMS service
 * changes language or reloads content. Awake caches the component and service, Start subscribes
 * and draws once, and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brararia
{
	public class CMSTextSwapper : MonoBehaviour
	{
		public string ContentID;
		public int ContentIDIndex;
		
		Text _textMesh;
		ICMS _cmsProxy;
		bool _warned;
		
		void Awake()
		{
			_textMesh = GetComponent<Text>();
			_cmsProxy = Services.CMS;		
		}
		
		void Start()
		{
			_cmsProxy.OnLanguageChanged += HandleOnLanguageChanged;
			// Both events share one handler, since either way the text is fetched again for the
			// current language.
			_cmsProxy.OnLanguageDataLoaded += HandleOnLanguageChanged;
	
			HandleOnLanguageChanged(_cmsProxy, _cmsProxy.GetCurrentLanguage());
		}
	
		void OnDestroy()
		{
			_cmsProxy.OnLanguageChanged -= HandleOnLanguageChanged;
			_cmsProxy.OnLanguageDataLoaded -= HandleOnLanguageChanged;
		}

		public void SetText(CMSConstants.ContentKey contentID)
		{	
			ContentID = contentID.ToString();
			HandleOnLanguageChanged(_cmsProxy, _cmsProxy.GetCurrentLanguage());
		}

		public void UpdateTextEditorTime()
		{
			// Fetched again here so this works even when Awake has not run.
			_textMesh = GetComponent<Text>();
			_textMesh.text = CMSProxy.GetLocalisedStringStatic(ContentID);
		}

		void HandleOnLanguageChanged(ICMS sender, CMSConstants.Language language)
		{
			UpdateText(sender);
		}
			
		void UpdateText(ICMS sender)
		{	
			// "none" marks an unset ID: it logs once per instance and leaves the text as it is.
			if (ContentID.Equals("none"))
			{
			  if(!_warned)
			  {
				Debug.LogError("Before you commit please remember to localise " + transform.GetPath());
				_warned = true;
			  }			  
			}
			else
			{
				_textMesh.text = sender.GetLocalisedString(ContentID);
			}
		}
	}
}
