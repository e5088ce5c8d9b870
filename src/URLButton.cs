/*
 * On press, records a page view and opens the website URL taken from localised CMS content.
 */
using UnityEngine;
using Scaffolding;
using Brararia;

public class URLButton : ScaffoldingUGUIButton
{
	public override void ButtonPressed ()
	{
		base.ButtonPressed ();
		
		Services.Analytics.TrackLongitudePageViewed();
		Application.OpenURL(Services.CMS.GetLocalisedString(CMSConstants.ContentKey.website_URL));
	}
}
