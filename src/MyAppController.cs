/*
 * Uses BaseAppController's start-up unchanged; ApplyConfig only defers to the base.
 */
using Brararia;

public class MyAppController : BaseAppController{
	
	override protected void ApplyConfig()
	{
		base.ApplyConfig();
	}
}
