/*
 * Declares two enums: an audio channel whose only member is Default, and seventeen audio triggers
 * numbered 0 to 16 in order.
 */
using UnityEngine;

public enum AudioChannel
{
	Default
}

public enum AudioTrigger
{
	BackgroundMusic,
	BackgroundLevel1,
	BackgroundLevel2,
	GameOver,
	SFX,
	PopupIn,
	PopupOut,
	ButtonClick,
	BoardCleared,
	NewAntibioticResearched,
	BacteriaDie,
	BacteriaAppeared,
	BacteriaBecameResistant,
	BacteriaReproduce,
	ApplyAntibiotics,
	NewAntibioticsAvailable,
	ElectricButton
}
