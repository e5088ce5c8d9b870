/*
 * Runs a finite state machine over an enum, mapping each value to one State and allowing moves
 * only along registered Transitions. By default the constructor makes a State per enum value and a
 * Transition for every ordered pair of distinct states. StartStateMachine must run before
 * DoTransition or the update methods, since they read CurrentState. DoTransition finds the stored
 * Transition matching the requested pair and runs its exit, hook and enter handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brararia.StateMachine
{
	[Serializable]
	public class StateMachine<TEnum> where TEnum : struct, IConvertible
	{
		private Dictionary<TEnum, State> _states;
		private List<Transition> _transitions;
		public State CurrentState { get; private set; }

		public StateMachine(bool autoConstructStates = true, bool autoConstructAllTransitions = true)
		{
			if (autoConstructStates)
			{
				Array values = Enum.GetValues(typeof(TEnum));
				foreach (TEnum b in values)
				{
					AddState(b);
				}
			}
			if (autoConstructAllTransitions && _states != null)
			{
				foreach (var fromStates in _states.Values)
				{
					foreach (var toStates in _states.Values)
					{
						// Only distinct pairs are added, so an enum of three values gets 3 × 2 = 6
						// transitions, and none from a state to itself.
						if (fromStates != toStates)
						{
							AddTransition(fromStates, toStates);
						}
					}
				}
			}
		}

		public State AddState(TEnum stateName)
		{
			_states = _states ?? new Dictionary<TEnum, State>();

			State state = new State();
			state.Name = stateName.ToString();

			// Dictionary.Add throws on a key already present, so each enum value can be added only
			// once.
			_states.Add(stateName, state);

			return state;
		}

		public Transition AddTransition(State fromState, State toState)
		{
			// ContainsValue compares with State.Equals, which matches by name, so a separate State
			// object carrying a registered name also passes.
			if (_states != null && _states.ContainsValue(fromState) && _states.ContainsValue(toState))
			{
				Transition transition = new Transition(fromState, toState);
				return AddTransition(transition);
			}
			if (_states == null)
			{
				Debug.Log("The state list was not yet created");
			}
			else if (!_states.ContainsValue(fromState))
			{
				Debug.Log("Trying to add transition, but state not set up: " + fromState);
			}
			else
			{
				Debug.Log("Trying to add transition, but state not set up: " + toState);
			}
			return null;
		}

		public Transition AddTransition(TEnum fromState, TEnum toState)
		{
			// The indexer throws KeyNotFoundException for an enum value with no state, unlike the
			// State overload, which logs and returns null.
			Transition transition = new Transition(_states[fromState], _states[toState]);
			return AddTransition(transition);
		}

		public Transition AddTransition(Transition transition)
		{
			_transitions = _transitions ?? new List<Transition>();

			if (!_transitions.Contains(transition))
			{
				_transitions.Add(transition);
			}

			return transition;
		}

		/// <summary>
		/// Starts the state machine
		/// </summary>
		/// <param name="initialState">the state to start in</param>
		public void StartStateMachine(TEnum initialState)
		{
			// Null is passed as the previous state, so enter handlers must accept a null fromState
			// on the first entry.
			CurrentState = GetState(initialState);
			CurrentState.EnterState(null);
		}

		internal bool IsInState(TEnum state)
		{
			return CurrentState == GetState(state);
		}

		public State GetState(TEnum stateName)
		{
			return _states[stateName];
		}

		public Transition GetTransition(TEnum stateFrom, TEnum stateTo)
		{
			return GetTransition(new Transition(GetState(stateFrom), GetState(stateTo)));
		}

		public Transition GetTransition(State stateFrom, State stateTo)
		{
			return GetTransition(new Transition(stateFrom, stateTo));
		}

		public Transition GetTransition(Transition transition)
		{
			// IndexOf uses Transition.Equals, so a new Transition built from the same two State
			// objects finds the stored one, and that stored one's EventTransition holds any
			// registered handlers.
			int index = _transitions.IndexOf(transition);
			if (index >= 0)
			{
				return _transitions[index];
			}
			Debug.Log("Could not find actual transition: " + transition + ". Remember to StartStateMachine before using DoTransition()");
			return null;
		}

		public void DoTransition(TEnum stateEnum)
		{
			State transitionTo = GetState(stateEnum);

			DoTransition(transitionTo);
		}

		public void DoTransition(State transitionTo)
		{
			Transition transition = new Transition(CurrentState, transitionTo);

			DoTransition(transition);
		}

		public void DoTransition(Transition transition)
		{
			// State does not overload ==, so this compares references, and a request for the
			// current state only logs and changes nothing.
			if (transition.To == transition.From)
			{
				Debug.Log(ToString() + ": Try to transition to " + transition.To + " but this is already the same state. Hint: Only listen for triggers that your current state responds to. Use EnterStateFunction to register listeners, and ExitStateFunction to deregister them");
			}
			else
			{
				Transition transitionHandle = GetTransition(transition);
				if (transitionHandle != null)
				{
					// CurrentState moves to the new state before the exit, hook and enter handlers
					// run, so a transition that a handler requests starts from the new state and
					// is not overwritten once this one returns. The hook and enter handlers are still
					// passed the old state.
					CurrentState = transitionHandle.To;
					transitionHandle.DoTransition();
				}
			}
		}

		public void Update()
		{
			CurrentState.UpdateFunction.Invoke();
		}

		public void LateUpdate()
		{
			CurrentState.LateUpdateFunction.Invoke();
		}

		public void FixedUpdate()
		{
			CurrentState.FixedUpdateFunction.Invoke();
		}
	}
}
