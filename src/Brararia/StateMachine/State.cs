using System;
using UnityEngine;

namespace Brararia.StateMachine
{
	[Serializable]
	public class State
	{
		public string Name;

		/// <summary>
		/// Time the state was entered
		/// </summary>
		public float StartTime; //Serialized to editor

		/// <summary>
		/// Time the state was exited
		/// </summary>
		public float EndTime; //Serialized to editor

		private bool _isActive;

		/// <summary>
		/// Hooks default to empty delegates so Invoke never runs on null.
		/// </summary>
		public UpdateDelegate UpdateFunction = delegate { };
		public UpdateDelegate LateUpdateFunction = delegate { };
		public UpdateDelegate FixedUpdateFunction = delegate { };

		public EnterOrExitDelegate EventEnterState = delegate { };
		public EnterOrExitDelegate EventExitState = delegate { };

		/// <summary>
		/// The time since the state was entered (unless this has been exited of course)
		/// </summary>
		public float DurationActive
		{
			get
			{
				return Time.time - StartTime;
			}
		}

		/// <summary>
		/// The time since the state was exited (unless it's still active)
		/// </summary>
		public float DurationInactive
		{
			get
			{
				return Time.time - EndTime;
			}
		}

		public bool IsActive
		{
			get
			{
				// Set on entry and cleared on exit, so a state never entered is inactive and one
				// entered at time zero, or exited and re-entered in one frame, is active.
				return _isActive;
			}
		}

		public override string ToString()
		{
			return Name;
		}

		public void EnterState(State fromState)
		{
			StartTime = Time.time;
			_isActive = true;
			EventEnterState.Invoke(fromState);
		}

		public void ExitState(State toState)
		{
			EndTime = Time.time;
			_isActive = false;
			EventExitState.Invoke(toState);
		}

		public override bool Equals(object o)
		{
			State a = o as State;
			if (a == null)
			{
				return false;
			}
			// Identity is the name alone, so separately built states with the same name are equal.
			return Name == a.Name;
		}

		public override int GetHashCode()
		{
			return Name.GetHashCode() * 7;
		}
	}
}
