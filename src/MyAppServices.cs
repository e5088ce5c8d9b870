/*
 * Uses the Services setup unchanged; the override only calls the base.
 */
using UnityEngine;
using Scaffolding;
using Brararia;

public class MyAppServices : Services
{
	override public void Setup( BaseAppController controller )
	{
		base.Setup( controller );
	}
}
