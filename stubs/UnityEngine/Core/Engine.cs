// The engine stand-in's player loop: the host and the tests call Frame() to run one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Raised once a frame after every Update (the tween stand-in advances here).</summary>
		public static event Action Tick;

		/// <summary>While true, every new GameObject is a prefab: outside the scene, never awoken or updated.</summary>
		public static bool CreatingPrefabs;

		/// <summary>Builds the scene again after SceneManager.LoadScene has destroyed it (set by the host).</summary>
		public static Action SceneLoader;

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; private set; }

		internal static readonly List< GameObject > Objects = new List< GameObject >();
		internal static readonly List< MonoBehaviour > Behaviours = new List< MonoBehaviour >();
		internal static int Defer;
		internal static int MainThread;
		internal static bool SceneLoadPending;
		static readonly List< Coroutine > _coroutines = new List< Coroutine >();
		static readonly List< KeyValuePair< Object, float > > _destroys = new List< KeyValuePair< Object, float > >();
		static readonly List< Invocation > _invokes = new List< Invocation >();
		static readonly Dictionary< Type, Dictionary< string, MethodInfo > > _methods = new Dictionary< Type, Dictionary< string, MethodInfo > >();

		class Invocation
		{
			public MonoBehaviour Owner;
			public string Name;
			public float Time;
		}

		/// <summary>Runs one frame: clock, input, Start, Update, coroutines, invokes, LateUpdate, Tick, end of frame.</summary>
		public static void Frame()
		{
			MainThread = Environment.CurrentManagedThreadId;
			// The clock is stepped by a fixed 1/targetFrameRate seconds each frame, or 1/30 when
			// that is not positive, instead of by real elapsed time as in Unity.
			Time.Advance( 1f / ( Application.targetFrameRate > 0 ? Application.targetFrameRate : 30 ) );
			Debug.BeginFrame();
			Input.BeginFrame();
			foreach( MonoBehaviour b in Behaviours.ToArray() )
			{
				if( b._started || !Runs( b ) ) continue;
				b._started = true;
				IEnumerator routine = Call( b, "Start" ) as IEnumerator;
				if( routine != null ) StartCoroutine( b, routine, null );
			}
			foreach( MonoBehaviour b in Behaviours.ToArray() )
			{
				if( b._started && Runs( b ) ) Call( b, "Update" );
			}
			RunCoroutines( false );
			foreach( Invocation i in _invokes.ToArray() )
			{
				if( i.Time > Time.time + 1e-5f || !_invokes.Contains( i ) ) continue;
				_invokes.Remove( i );
				if( !i.Owner._destroyed ) Call( i.Owner, i.Name );
			}
			foreach( MonoBehaviour b in Behaviours.ToArray() )
			{
				if( b._started && Runs( b ) ) Call( b, "LateUpdate" );
			}
			if( Tick != null )
			{
				foreach( Action a in Tick.GetInvocationList() ) Guard( a );
			}
			RunCoroutines( true );
			foreach( KeyValuePair< Object, float > d in _destroys.ToArray() )
			{
				if( d.Value > Time.time + 1e-5f ) continue;
				_destroys.Remove( d );
				DestroyNow( d.Key );
			}
			if( SceneLoadPending )
			{
				SceneLoadPending = false;
				foreach( GameObject go in Objects.ToArray() )
				{
					// Every root object is destroyed, so nothing survives a load as
					// DontDestroyOnLoad objects do in Unity; the new scene comes only from the
					// host's SceneLoader, run through Build.
					if( go.transform._parent == null ) DestroyNow( go );
				}
				if( SceneLoader != null ) Guard( () => Build( SceneLoader ) );
			}
		}

		/// <summary>Runs build with Awake held back until it returns, as a scene load does; then wakes every new object.</summary>
		public static void Build( Action build )
		{
			Defer++;
			try
			{
				build();
			}
			finally
			{
				Defer--;
			}
			foreach( MonoBehaviour b in Behaviours.ToArray() ) Refresh( b );
		}

		/// <summary>Drops every object, hook, coroutine, invoke, clock and input state.</summary>
		public static void Reset()
		{
			foreach( GameObject go in Objects )
			{
				go._destroyed = true;
				foreach( Component c in go._components ) c._destroyed = true;
			}
			Objects.Clear();
			Behaviours.Clear();
			foreach( Coroutine c in _coroutines.ToArray() ) Finish( c );
			_destroys.Clear();
			_invokes.Clear();
			Tick = null;
			SceneLoader = null;
			CreatingPrefabs = false;
			QuitRequested = false;
			SceneLoadPending = false;
			Defer = 0;
			MainThread = Environment.CurrentManagedThreadId;
			Application.Reset();
			Time.Reset();
			Input.Reset();
			Debug.Reset();
		}

		public static void SetMouse( Vector3 screenPosition, bool down ) { Input.Set( screenPosition, down ); }
		public static void PressKey( KeyCode key ) { Input.Press( key ); }

		public static void SendApplicationPause( bool paused )
		{
			foreach( MonoBehaviour b in Behaviours.ToArray() )
			{
				if( b._awoken && !b._destroyed && b._gameObject.activeInHierarchy ) Call( b, "OnApplicationPause", paused );
			}
		}

		public static void SendApplicationQuit()
		{
			foreach( MonoBehaviour b in Behaviours.ToArray() )
			{
				if( b._awoken && !b._destroyed && b._gameObject.activeInHierarchy ) Call( b, "OnApplicationQuit" );
			}
		}

		internal static void Quit()
		{
			// Nothing stops here, unlike Unity's player, which closes: OnApplicationQuit is sent
			// and PlayerPrefs.Save is called within this call, and the host must check
			// QuitRequested to end its loop.
			QuitRequested = true;
			SendApplicationQuit();
			PlayerPrefs.Save();
		}

		// ---- lifecycle ----

		static bool Runs( MonoBehaviour b ) { return b._awoken && !b._destroyed && b.enabled && b._gameObject.activeInHierarchy; }

		/// <summary>Sends Awake, OnEnable and OnDisable as the object's active state and the behaviour's enabled state now ask.</summary>
		internal static void Refresh( MonoBehaviour b )
		{
			// Unlike Unity, where AddComponent or SetActive wakes a behaviour at once, nothing is
			// sent while Build runs (Defer above zero); Build refreshes every behaviour once it
			// returns.
			if( Defer > 0 || b._destroyed || b._gameObject._isPrefab ) return;
			bool active = b._gameObject.activeInHierarchy;
			if( active && !b._awoken )
			{
				b._awoken = true;
				Call( b, "Awake" );
				if( b._destroyed ) return;
			}
			bool on = active && b._awoken && b.enabled;
			if( on != b._enabledSent )
			{
				b._enabledSent = on;
				Call( b, on ? "OnEnable" : "OnDisable" );
			}
			if( !active ) StopCoroutines( b, c => true );
		}

		internal static void Refresh( GameObject go )
		{
			if( Defer > 0 || go._isPrefab ) return;
			foreach( Component c in go._components.ToArray() )
			{
				if( c is MonoBehaviour ) Refresh( (MonoBehaviour)c );
			}
			foreach( Transform child in go.transform._children.ToArray() ) Refresh( child.gameObject );
		}

		internal static IEnumerable< Component > SceneComponents( Type type )
		{
			foreach( GameObject go in Objects.ToArray() )
			{
				if( go._destroyed || !go.activeInHierarchy ) continue;
				foreach( Component c in go._components )
				{
					if( type.IsInstanceOfType( c ) && !c._destroyed ) yield return c;
				}
			}
		}

		internal static void QueueDestroy( Object obj, float time ) { _destroys.Add( new KeyValuePair< Object, float >( obj, time ) ); }

		internal static void DestroyNow( Object obj )
		{
			if( Object.IsNull( obj ) ) return;
			GameObject go = obj as GameObject;
			if( go != null )
			{
				if( go.transform._parent != null ) go.transform._parent._children.Remove( go.transform );
				go.transform._parent = null;
				DestroyTree( go );
				return;
			}
			// Destroying a Transform is silently ignored here, while Unity logs an error instead.
			if( obj is Transform ) return;
			Component c = obj as Component;
			if( c != null )
			{
				Retire( c );
				c._gameObject._components.Remove( c );
				return;
			}
			obj._destroyed = true;
		}

		static void DestroyTree( GameObject go )
		{
			foreach( Component c in go._components.ToArray() ) Retire( c );
			go._destroyed = true;
			Objects.Remove( go );
			foreach( Transform child in go.transform._children.ToArray() ) DestroyTree( child.gameObject );
		}

		static void Retire( Component c )
		{
			MonoBehaviour b = c as MonoBehaviour;
			if( b != null && !b._destroyed )
			{
				if( b._enabledSent )
				{
					b._enabledSent = false;
					Call( b, "OnDisable" );
				}
				if( b._awoken ) Call( b, "OnDestroy" );
				Behaviours.Remove( b );
			}
			c._destroyed = true;
		}

		// ---- calls by name ----

		/// <summary>The behaviour's own method by name (private or inherited), taking argCount arguments.</summary>
		internal static MethodInfo FindMethod( Type type, string name, int argCount )
		{
			Dictionary< string, MethodInfo > methods;
			if( !_methods.TryGetValue( type, out methods ) ) _methods[ type ] = methods = new Dictionary< string, MethodInfo >();
			string key = argCount == 0 ? name : name + "/" + argCount;
			MethodInfo found;
			if( methods.TryGetValue( key, out found ) ) return found;
			for( Type t = type; t != null && t != typeof( MonoBehaviour ) && found == null; t = t.BaseType )
			{
				foreach( MethodInfo m in t.GetMethods( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
				{
					if( m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition ) found = m;
				}
			}
			return methods[ key ] = found;
		}

		static object Call( MonoBehaviour b, string name, params object[] args )
		{
			MethodInfo m = FindMethod( b.GetType(), name, args.Length );
			if( m == null ) return null;
			try
			{
				return m.Invoke( b, args );
			}
			catch( TargetInvocationException e )
			{
				Debug.LogException( e.InnerException ?? e );
			}
			return null;
		}

		static void Guard( Action a )
		{
			try
			{
				a();
			}
			catch( Exception e )
			{
				Debug.LogException( e );
			}
		}

		internal static void Invoke( MonoBehaviour owner, string name, float delay )
		{
			_invokes.Add( new Invocation { Owner = owner, Name = name, Time = Time.time + delay } );
		}

		internal static void CancelInvoke( MonoBehaviour owner, string name )
		{
			_invokes.RemoveAll( i => i.Owner == owner && ( name == null || i.Name == name ) );
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine( MonoBehaviour owner, IEnumerator routine, string methodName )
		{
			if( routine == null ) return null;
			if( owner._destroyed || owner._gameObject._isPrefab || !owner._gameObject.activeInHierarchy )
			{
				Debug.LogError( "Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!" );
				return null;
			}
			Coroutine c = new Coroutine { _owner = owner, _root = routine, _methodName = methodName };
			c._stack.Push( routine );
			_coroutines.Add( c );
			Step( c );
			return c;
		}

		internal static void StopCoroutines( MonoBehaviour owner, Predicate< Coroutine > match )
		{
			for( int i = _coroutines.Count - 1; i >= 0; i-- )
			{
				Coroutine c = _coroutines[ i ];
				if( c._owner == owner && match( c ) ) Finish( c );
			}
		}

		/// <summary>Ends the coroutine; a stopped one's iterators are disposed, so their finally blocks run.
		/// One stopped from inside its own step (e.g. by deactivating its object) finishes that step first, as in the engine.</summary>
		static void Finish( Coroutine c )
		{
			c._done = true;
			_coroutines.Remove( c );
			if( c._running ) return;
			while( c._stack.Count > 0 )
			{
				IDisposable d = c._stack.Pop() as IDisposable;
				if( d != null && !( d is CustomYieldInstruction ) ) d.Dispose();
			}
		}

		static void RunCoroutines( bool endOfFrame )
		{
			foreach( Coroutine c in _coroutines.ToArray() )
			{
				if( c._done ) continue;
				if( c._owner._destroyed || !c._owner._gameObject.activeInHierarchy )
				{
					Finish( c );
					continue;
				}
				object wait = c._wait;
				bool ready;
				if( wait is WaitForEndOfFrame ) ready = endOfFrame;
				else if( endOfFrame || c._frame == Time.frameCount ) ready = false;
				else if( wait is WaitForSeconds ) ready = Time.time + 1e-5f >= c._resume;
				else if( wait is AsyncOperation ) ready = ( (AsyncOperation)wait ).isDone;
				else if( wait is Coroutine ) ready = ( (Coroutine)wait )._done;
				else ready = true;
				if( ready ) Step( c );
			}
		}

		/// <summary>Runs the coroutine to its next wait; a yielded IEnumerator runs nested until it ends.</summary>
		static void Step( Coroutine c )
		{
			c._frame = Time.frameCount;
			while( true )
			{
				IEnumerator top = c._stack.Peek();
				bool more;
				c._running = true;
				try
				{
					more = top.MoveNext();
				}
				catch( Exception e )
				{
					Debug.LogException( e );
					more = false;
					c._done = true;
				}
				finally
				{
					c._running = false;
				}
				if( c._done )
				{
					Finish( c );
					return;
				}
				if( !more )
				{
					c._stack.Pop();
					if( c._stack.Count == 0 )
					{
						Finish( c );
						return;
					}
					continue;
				}
				object yielded = top.Current;
				if( yielded is IEnumerator )
				{
					c._stack.Push( (IEnumerator)yielded );
					// As in the engine, a yielded instruction is first checked on the next frame, even when already done.
					if( !( yielded is CustomYieldInstruction ) ) continue;
					c._wait = null;
					return;
				}
				c._wait = yielded;
				if( yielded is WaitForSeconds ) c._resume = Time.time + ( (WaitForSeconds)yielded )._seconds;
				return;
			}
		}
	}
}
