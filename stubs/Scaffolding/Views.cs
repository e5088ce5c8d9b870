// Stand-in for the Scaffolding framework's views: a manager that opens views and overlays from prefabs and closes them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Scaffolding
{
	public enum ViewType { View, Overlay }

	public enum ViewOpenType { Open, Close }

	/// <summary>
	/// Data handed to a view's OnShowStart.
	/// </summary>
	public class SObject
	{
		private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();

		public void AddBool(string key, bool value)
		{
			_bools[key] = value;
		}

		public bool GetBool(string key)
		{
			bool value;
			_bools.TryGetValue(key, out value);
			return value;
		}
	}

	/// <summary>
	/// Opens one main view and any number of overlays above it, each a new instance of its class's
	/// prefab, and destroys each once its hide completes.
	/// </summary>
	public abstract class ViewManagerBase : MonoBehaviour
	{
		public static event Action<AbstractView> OverlayClosed;
		public static event Action<AbstractView> ViewClosed;

		private readonly List<AbstractView> _overlays = new List<AbstractView>();
		private readonly Dictionary<string, SObject> _data = new Dictionary<string, SObject>();
		private AbstractView _currentView;

		public AbstractView CurrentView
		{
			get { return _currentView; }
		}

		/// <summary>
		/// In the order opened, closing ones included until their hide completes.
		/// </summary>
		public List<AbstractView> OpenOverlays
		{
			get { return _overlays; }
		}

		protected abstract AbstractView FindPrefab(string viewName);

		public void RequestView<T>() where T : AbstractView
		{
			Open(typeof(T).Name, false);
		}

		public void RequestOverlay<T>() where T : AbstractView
		{
			Open(typeof(T).Name, true);
		}

		public void RequestOverlayClose<T>() where T : AbstractView
		{
			Close(typeof(T).Name);
		}

		public void SendDataToView<T>(SObject data) where T : AbstractView
		{
			_data[typeof(T).Name] = data;
		}

		/// <summary>
		/// As a view it replaces the current view; as an overlay it does nothing while one of that
		/// class is open.
		/// </summary>
		public void Open(string viewName, bool overlay)
		{
			if (overlay && _overlays.Exists(v => !v._closing && v.GetType().Name == viewName))
			{
				return;
			}
			AbstractView prefab = FindPrefab(viewName);
			if (prefab == null)
			{
				Debug.LogError("No view prefab for " + viewName);
				return;
			}
			if (!overlay && _currentView != null)
			{
				AbstractView old = _currentView;
				_currentView = null;
				old._closing = true;
				old.OnHideStart();
			}
			GameObject instance = (GameObject)Instantiate(prefab.gameObject, transform);
			instance.name = viewName;
			AbstractView view = (AbstractView)instance.GetComponent(prefab.GetType());
			view._isOverlay = overlay;
			if (overlay)
			{
				_overlays.Add(view);
			}
			else
			{
				_currentView = view;
			}
			SObject data;
			_data.TryGetValue(viewName, out data);
			_data.Remove(viewName);
			view.Setup(this);
			view.OnShowStart(data);
		}

		/// <summary>
		/// Starts the hide of the open overlay (or else the current view) of that class.
		/// </summary>
		public void Close(string viewName)
		{
			AbstractView view = _overlays.Find(v => !v._closing && v.GetType().Name == viewName);
			if (view == null && _currentView != null && _currentView.GetType().Name == viewName)
			{
				view = _currentView;
				_currentView = null;
			}
			if (view != null)
			{
				view._closing = true;
				view.OnHideStart();
			}
		}

		internal void Hidden(AbstractView view)
		{
			if (view._hidden)
			{
				return;
			}
			view._hidden = true;
			_overlays.Remove(view);
			if (_currentView == view)
			{
				_currentView = null;
			}
			Raise(view._isOverlay ? OverlayClosed : ViewClosed, view);
			Destroy(view.gameObject);
		}

		/// <summary>
		/// Handlers on destroyed objects (a scene since reloaded) are skipped.
		/// </summary>
		private static void Raise(Action<AbstractView> handlers, AbstractView view)
		{
			if (handlers == null)
			{
				return;
			}
			foreach (Action<AbstractView> handler in handlers.GetInvocationList())
			{
				UnityEngine.Object owner = handler.Target as UnityEngine.Object;
				if (!(handler.Target is UnityEngine.Object) || owner != null)
				{
					handler(view);
				}
			}
		}
	}

	public class ViewManager : ViewManagerBase
	{
		/// <summary>
		/// One prefab per view class.
		/// </summary>
		public List<AbstractView> ViewPrefabs;
		public AbstractView StartingOverlay;

		/// <summary>
		/// The views start only when the returned action runs: it opens the starting overlay.
		/// </summary>
		public Action OverrideStartupSequence()
		{
			return () => Open(StartingOverlay.GetType().Name, true);
		}

		protected override AbstractView FindPrefab(string viewName)
		{
			return ViewPrefabs.Find(p => p != null && p.GetType().Name == viewName);
		}
	}

	public abstract class AbstractView : MonoBehaviour
	{
		internal bool _isOverlay;
		internal bool _closing;
		internal bool _hidden;
		private ViewManagerBase _manager;
		private List<AbstractButton> _buttons = new List<AbstractButton>();

		public ViewManagerBase Manager
		{
			get { return _manager; }
		}

		/// <summary>
		/// Collects the view's buttons, inactive ones included, and sets each up.
		/// </summary>
		public virtual void Setup(ViewManagerBase manager)
		{
			_manager = manager;
			_buttons = new List<AbstractButton>(GetComponentsInChildren<AbstractButton>(true));
			foreach (AbstractButton button in _buttons)
			{
				button.Setup(this);
			}
		}

		public virtual void OnShowStart(SObject data)
		{
			OnShowComplete();
		}

		public virtual void OnShowComplete()
		{
		}

		public virtual void OnHideStart()
		{
			OnHideComplete();
		}

		/// <summary>
		/// Tells the manager, which destroys the view and raises OverlayClosed or ViewClosed.
		/// </summary>
		public virtual void OnHideComplete()
		{
			_manager.Hidden(this);
		}

		public AbstractButton GetButtonForName(string buttonName)
		{
			return _buttons.Find(b => b != null && b.name == buttonName);
		}

		public void AddButtonPressedHandler(string buttonName, Action handler)
		{
			GetButtonForName(buttonName).AddButtonPressedHandlerNoButton(handler);
		}

		public void RequestView<T>() where T : AbstractView
		{
			_manager.RequestView<T>();
		}

		public void RequestOverlay<T>() where T : AbstractView
		{
			_manager.RequestOverlay<T>();
		}

		public void RequestOverlayClose<T>() where T : AbstractView
		{
			_manager.RequestOverlayClose<T>();
		}

		public void SendDataToView<T>(SObject data) where T : AbstractView
		{
			_manager.SendDataToView<T>(data);
		}
	}
}
