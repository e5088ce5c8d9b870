/*
 * Hooks up the attached display before base Setup, so resistance events raised during setup reach
 * a display.
 */
using UnityEngine;

public class RedBacteria:BaseBacteria {

	public override void Setup (params Object[] args){

		if (AppConfig.DRAW_VISUALS) {
			Display = this.gameObject.GetComponent<BacteriaDisplay> ();
			Display.Setup (this);
		}

		base.Setup(args);
	}
}
