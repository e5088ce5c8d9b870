// Stand-in for the engine's Component, Behaviour and MonoBehaviour (coroutines and invokes run in Engine).
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject _gameObject;

		internal override Object NameOwner() { return _gameObject != null ? (Object)_gameObject : this; }

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }

		public string tag
		{
			get { return _gameObject.tag; }
			set { _gameObject.tag = value; }
		}

		/// <summary>
		/// Any string is simply compared here, so a tag that is not defined gives false, whereas
		/// Unity reports a tag that is not defined.
		/// </summary>
		public bool CompareTag( string tag ) { return _gameObject.tag == tag; }
		public T GetComponent< T >() { return _gameObject.GetComponent< T >(); }
		public Component GetComponent( Type type ) { return _gameObject.GetComponent( type ); }
		public T GetComponentInChildren< T >() { return _gameObject.GetComponentInChildren< T >( false ); }
		public T GetComponentInChildren< T >( bool includeInactive ) { return _gameObject.GetComponentInChildren< T >( includeInactive ); }
		public T[] GetComponentsInChildren< T >() { return _gameObject.GetComponentsInChildren< T >( false ); }
		public T[] GetComponentsInChildren< T >( bool includeInactive ) { return _gameObject.GetComponentsInChildren< T >( includeInactive ); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if( _enabled == value ) return;
				_enabled = value;
				if( this is MonoBehaviour ) Engine.Refresh( (MonoBehaviour)this );
			}
		}

		public bool isActiveAndEnabled { get { return _enabled && _gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool _awoken, _started, _enabledSent;

		public Coroutine StartCoroutine( IEnumerator routine ) { return Engine.StartCoroutine( this, routine, null ); }

		public Coroutine StartCoroutine( string methodName ) { return StartCoroutine( methodName, null ); }

		public Coroutine StartCoroutine( string methodName, object value )
		{
			System.Reflection.MethodInfo m = Engine.FindMethod( GetType(), methodName, value == null ? 0 : 1 );
			if( m == null )
			{
				Debug.LogError( "Coroutine '" + methodName + "' couldn't be started!" );
				return null;
			}
			return Engine.StartCoroutine( this, (IEnumerator)m.Invoke( this, value == null ? null : new object[] { value } ), methodName );
		}

		public void StopCoroutine( IEnumerator routine ) { Engine.StopCoroutines( this, c => c._root == routine ); }
		public void StopCoroutine( string methodName ) { Engine.StopCoroutines( this, c => c._methodName == methodName ); }
		public void StopCoroutine( Coroutine routine ) { Engine.StopCoroutines( this, c => c == routine ); }
		public void StopAllCoroutines() { Engine.StopCoroutines( this, c => true ); }

		public void Invoke( string methodName, float time ) { Engine.Invoke( this, methodName, time ); }
		public void CancelInvoke( string methodName ) { Engine.CancelInvoke( this, methodName ); }
	}
}
