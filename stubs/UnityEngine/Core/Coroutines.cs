// Stand-in for the engine's coroutine types: what a coroutine may yield (Engine runs them).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	/// <summary>Resumes once this much game time (Time.time) has passed.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;

		public WaitForSeconds( float seconds ) { _seconds = seconds; }
	}

	/// <summary>Resumes at the end of the frame, after Tick.</summary>
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>A running coroutine; yielding it waits until it ends.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal IEnumerator _root;
		internal string _methodName;
		internal readonly Stack< IEnumerator > _stack = new Stack< IEnumerator >();
		internal object _wait;
		internal float _resume;
		internal int _frame;
		internal bool _done;
		internal bool _running;

		internal Coroutine() { }
	}

	/// <summary>Yielded, it is stepped once a frame and ends when keepWaiting turns false.</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	/// <summary>A background operation; yielded, the coroutine waits until isDone. Subclasses set _isDone and _progress.</summary>
	public class AsyncOperation : YieldInstruction
	{
		protected internal bool _isDone;
		protected internal float _progress;

		public virtual bool isDone { get { return _isDone; } }
		public virtual float progress { get { return _isDone ? 1f : _progress; } }
	}
}
