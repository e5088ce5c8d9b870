// Stand-in for the Scaffolding framework's buttons: handlers plus the open/close flow the scene sets on each button.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Scaffolding
{
	public abstract class AbstractButton : MonoBehaviour
	{
		/// <summary>
		/// A view class name (e.g. "HelpView"); empty for no flow.
		/// </summary>
		public string FlowTarget;
		public ViewOpenType FlowOpenOrClose;
		public ViewType FlowOpenAs;

		private AbstractView _view;
		private Action<AbstractButton> _pressed;

		public virtual void Setup(AbstractView view)
		{
			_view = view;
		}

		public void AddButtonPressedHandler(Action<AbstractButton> handler)
		{
			_pressed += handler;
		}

		public void AddButtonPressedHandlerNoButton(Action handler)
		{
			_pressed += b => handler();
		}

		/// <summary>
		/// Runs the handlers, then the flow through the view's manager (or the scene's when the
		/// button has no view).
		/// </summary>
		public virtual void ButtonPressed()
		{
			if (_pressed != null)
			{
				_pressed(this);
			}
			if (string.IsNullOrEmpty(FlowTarget))
			{
				return;
			}
			ViewManagerBase manager = _view != null ? _view.Manager : FindObjectOfType<ViewManager>();
			if (FlowOpenOrClose == ViewOpenType.Close)
			{
				manager.Close(FlowTarget);
			}
			else
			{
				manager.Open(FlowTarget, FlowOpenAs == ViewType.Overlay);
			}
		}

		public virtual void OnDestroy()
		{
			_pressed = null;
		}
	}

	[RequireComponent(typeof(Button))]
	public class ScaffoldingUGUIButton : AbstractButton
	{
		private bool _inputEnabled = true;

		protected void Awake()
		{
			GetComponent<Button>().onClick.AddListener(Clicked);
		}

		public void ToggleEnabledInput(bool enabled)
		{
			_inputEnabled = enabled;
		}

		private void Clicked()
		{
			if (_inputEnabled)
			{
				ButtonPressed();
			}
		}
	}
}
