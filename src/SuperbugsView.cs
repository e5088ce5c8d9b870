/*
 * A view that, when Animate is set, plays a popup sound and runs its PopupAnimator instead of the
 * base show or hide. It then calls OnShowComplete or OnHideComplete when the tween ends.
 */
using Brararia;
using Scaffolding;

public class SuperbugsView : AbstractView
{
	public bool Animate = false;
	PopupAnimator _popupAnimator;

	public override void Setup(ViewManagerBase manager)
	{
		_popupAnimator = GetComponent<PopupAnimator>();
		// Hiding before base setup means an animated show starts from the faded, shrunken state.
		_popupAnimator.Hide();
		
		base.Setup (manager);
	}
	
	public override void OnShowStart(SObject data)
	{
		if(Animate)
		{
			Services.Audio.PlaySound(AudioTrigger.PopupIn, false);
			_popupAnimator.AnimateIn(OnShowComplete);
		}
		else
		{
			base.OnShowStart(data);
		}
	}
	
	public override void OnHideStart()
	{
		if(Animate)
		{
			Services.Audio.PlaySound(AudioTrigger.PopupOut, false);
			_popupAnimator.AnimateOut(OnHideComplete);
		}
		else
		{
			base.OnHideStart();
		}
	}
}
