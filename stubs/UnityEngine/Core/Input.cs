// Stand-in for the engine's Input: the keys and the one touch/mouse the host gives through Engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet< KeyCode > _pressed = new HashSet< KeyCode >(), _down = new HashSet< KeyCode >();
		static Vector3 _hostPosition, _position;
		static bool _hostDown, _held, _wasHeld;

		internal static void Set( Vector3 position, bool down )
		{
			_hostPosition = position;
			_hostDown = down;
		}

		internal static void Press( KeyCode key ) { _pressed.Add( key ); }

		internal static void BeginFrame()
		{
			_down.Clear();
			_down.UnionWith( _pressed );
			_pressed.Clear();
			_wasHeld = _held;
			_held = _hostDown;
			_position = _hostPosition;
		}

		internal static void Reset()
		{
			_pressed.Clear();
			_down.Clear();
			_hostPosition = _position = Vector3.zero;
			_hostDown = _held = _wasHeld = false;
		}

		/// <summary>A pressed key is down for exactly one frame.</summary>
		public static bool GetKeyDown( KeyCode key ) { return _down.Contains( key ); }

		public static Vector3 mousePosition { get { return _position; } }
		public static bool GetMouseButton( int button ) { return button == 0 && _held; }
		public static bool GetMouseButtonDown( int button ) { return button == 0 && _held && !_wasHeld; }
		public static bool GetMouseButtonUp( int button ) { return button == 0 && !_held && _wasHeld; }

		/// <summary>One touch while the host holds it down.</summary>
		public static int touchCount { get { return _held ? 1 : 0; } }
	}
}
