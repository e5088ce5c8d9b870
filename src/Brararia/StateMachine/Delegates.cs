/*
 * Three delegate types: no arguments, one State, and a from and to State.
 */
namespace Brararia.StateMachine
{
	public delegate void UpdateDelegate();
	public delegate void EnterOrExitDelegate( State state );
	public delegate void TransitionDelegate( State from, State to );
}
