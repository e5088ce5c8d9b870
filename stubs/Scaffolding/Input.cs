// Stand-in for the Scaffolding framework's input: touch trackers made from the engine's mouse state.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Scaffolding
{
	/// <summary>
	/// One press, in screen units; Velocity is per second.
	/// </summary>
	public class InputTracker
	{
		public Vector3 StartPosition;
		public Vector3 Position;
		public Vector3 DeltaPosition;
		public Vector3 Velocity;
	}

	public class InputManager : MonoBehaviour
	{
		public event Action<InputTracker> EventPressed;
		public event Action<InputTracker> EventDragged;
		public event Action<InputTracker> EventReleased;

		private readonly List<AbstractInput> _inputs = new List<AbstractInput>();
		private InputTracker _tracker;

		public int TouchCount()
		{
			return _tracker != null ? 1 : 0;
		}

		internal void Register(AbstractInput input)
		{
			if (!_inputs.Contains(input))
			{
				_inputs.Add(input);
			}
		}

		internal void Unregister(AbstractInput input)
		{
			_inputs.Remove(input);
		}

		protected void Update()
		{
			Vector3 position = Input.mousePosition;
			if (_tracker != null)
			{
				InputTracker tracker = _tracker;
				tracker.DeltaPosition = position - tracker.Position;
				tracker.Velocity = tracker.DeltaPosition / Time.deltaTime;
				tracker.Position = position;
				if (tracker.DeltaPosition != Vector3.zero)
				{
					Send(EventDragged, 1, tracker);
				}
				if (!Input.GetMouseButton(0) || Input.GetMouseButtonDown(0))
				{
					_tracker = null;
					Send(EventReleased, 2, tracker);
				}
			}
			if (Input.GetMouseButtonDown(0))
			{
				_tracker = new InputTracker();
				_tracker.StartPosition = _tracker.Position = position;
				Send(EventPressed, 0, _tracker);
			}
		}

		private void Send(Action<InputTracker> handler, int kind, InputTracker tracker)
		{
			if (handler != null)
			{
				handler(tracker);
			}
			foreach (AbstractInput input in _inputs.ToArray())
			{
				if (input == null || !input.enabled || !input.gameObject.activeInHierarchy)
				{
					continue;
				}
				if (kind == 0)
				{
					input.HandleEventPressed(tracker);
				}
				else if (kind == 1)
				{
					input.HandleEventDragged(tracker);
				}
				else
				{
					input.HandleEventReleased(tracker);
				}
			}
		}
	}

	/// <summary>
	/// While active, hears the scene's InputManager through the virtual handlers.
	/// </summary>
	public abstract class AbstractInput : MonoBehaviour
	{
		protected InputManager _inputManager;

		protected void OnEnable()
		{
			Register();
		}

		protected void Start()
		{
			Register();
		}

		private void Register()
		{
			if (_inputManager == null)
			{
				_inputManager = FindObjectOfType<InputManager>();
			}
			if (_inputManager != null)
			{
				_inputManager.Register(this);
			}
		}

		public virtual void HandleEventPressed(InputTracker tracker)
		{
		}

		public virtual void HandleEventDragged(InputTracker tracker)
		{
		}

		public virtual void HandleEventReleased(InputTracker tracker)
		{
		}

		public virtual void OnDestroy()
		{
			if (_inputManager != null)
			{
				_inputManager.Unregister(this);
			}
		}
	}
}
