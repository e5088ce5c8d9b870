/*
 * A directed edge between two states that, when run, exits the source, fires its own hook and then
 * enters the target.
 */
using System;

namespace Brararia.StateMachine
{
	[Serializable]
	public class Transition
	{
		public Transition(State fromState, State toState)
		{
			EventTransition = delegate(State a, State b)
			{
			};
			From = fromState;
			To = toState;
		}

		public TransitionDelegate EventTransition;
		public State From;
		public State To;

		public void DoTransition()
		{
			From.ExitState(To);
			EventTransition.Invoke(From, To);
			To.EnterState(From);
		}

		public override bool Equals(object o)
		{
			Transition a = o as Transition;
			if (a == null)
			{
				return false;
			}
			// State defines no == operator, so transitions match only when they hold the very same
			// State instances.
			return From == a.From && To == a.To;
		}

		public override int GetHashCode()
		{
			return From.GetHashCode() * 7 + To.GetHashCode() * 7;
		}

		public override string ToString()
		{
			return "Transition From: " + From + " to: " + To;
		}
	}
}
