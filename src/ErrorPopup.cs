/*
 * Shows an error popup whose body text has its [SERVICES] placeholder replaced with a localised
 * name for the platform's services.
 */
using Brararia;
using Scaffolding;
using UnityEngine;
using UnityEngine.UI;

public class ErrorPopup : SuperbugsView
{
	private Text _bodyText;

	public ErrorPopup()
	{
	}

	public override void Setup(ViewManagerBase manager)
	{
		base.Setup(manager);

		_bodyText = transform.FindChild("Canvas/BG/BodyCopy").GetComponent<Text>();
	}

	public override void OnShowStart(SObject data)
	{
		base.OnShowStart(data);

		string deviceService = string.Empty;

		// Every platform other than Android, including the editor, takes the iOS string.
		if (Application.platform == RuntimePlatform.Android)
		{
			deviceService = Services.CMS.GetLocalisedString(CMSConstants.ContentKey.copy_androidService);
		}
		else
		{
			deviceService = Services.CMS.GetLocalisedString(CMSConstants.ContentKey.copy_iosService);
		}

		_bodyText.text = _bodyText.text.Replace("[SERVICES]", deviceService);
	}

	public override void OnShowComplete()
	{
		base.OnShowComplete();
	}

	public override void OnHideStart()
	{
		base.OnHideStart();
	}

	public override void OnHideComplete()
	{
		base.OnHideComplete();
	}
}
