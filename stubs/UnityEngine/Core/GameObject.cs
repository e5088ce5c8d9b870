// Stand-in for the engine's GameObject: a named holder of components in the scene or, while prefabs are made, outside it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List< Component > _components = new List< Component >();
		internal readonly bool _isPrefab;
		internal bool _activeSelf = true;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this( "New Game Object" ) { }

		public GameObject( string name ) : this( typeof( Transform ), name ) { }

		public GameObject( string name, params Type[] components ) : this( Array.Find( components, t => typeof( Transform ).IsAssignableFrom( t ) ) ?? typeof( Transform ), name )
		{
			foreach( Type t in components )
			{
				if( !typeof( Transform ).IsAssignableFrom( t ) ) AddComponent( t );
			}
		}

		internal GameObject( Type transformType, string name )
		{
			_name = name;
			// While Engine.CreatingPrefabs is set, the object stays out of Engine.Objects and its
			// behaviours never get Awake; Unity's constructor has no such mode and always places
			// the object in the active scene.
			_isPrefab = Engine.CreatingPrefabs;
			AddComponentRaw( transformType );
			if( !_isPrefab ) Engine.Objects.Add( this );
		}

		public Transform transform { get { return (Transform)_components[ 0 ]; } }
		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				Transform parent = transform._parent;
				return _activeSelf && ( parent == null || parent.gameObject.activeInHierarchy );
			}
		}

		public void SetActive( bool value )
		{
			if( _activeSelf == value ) return;
			_activeSelf = value;
			Engine.Refresh( this );
		}

		public bool CompareTag( string tag ) { return this.tag == tag; }

		public T AddComponent< T >() where T : Component { return (T)AddComponent( typeof( T ) ); }

		public Component AddComponent( Type type )
		{
			foreach( object a in type.GetCustomAttributes( typeof( RequireComponent ), true ) )
			{
				foreach( Type required in ( (RequireComponent)a ).Types )
				{
					if( required != null && GetComponent( required ) == null ) AddComponent( required );
				}
			}
			Component c = AddComponentRaw( type );
			if( c is MonoBehaviour ) Engine.Refresh( (MonoBehaviour)c );
			return c;
		}

		/// <summary>Adds without required components or Awake; a Transform kind replaces the transform.</summary>
		internal Component AddComponentRaw( Type type )
		{
			Component c = (Component)Activator.CreateInstance( type, true );
			c._gameObject = this;
			if( c is Transform && _components.Count > 0 )
			{
				Transform old = transform, now = (Transform)c;
				now.CopyFrom( old );
				_components[ 0 ] = now;
				old._destroyed = true;
				return now;
			}
			_components.Add( c );
			if( c is MonoBehaviour && !_isPrefab ) Engine.Behaviours.Add( (MonoBehaviour)c );
			return c;
		}

		public T GetComponent< T >() { return (T)(object)GetComponent( typeof( T ) ); }

		public Component GetComponent( Type type )
		{
			foreach( Component c in _components )
			{
				if( type.IsInstanceOfType( c ) && !c._destroyed ) return c;
			}
			return null;
		}

		public T GetComponentInChildren< T >() { return GetComponentInChildren< T >( false ); }

		public T GetComponentInChildren< T >( bool includeInactive )
		{
			T[] found = GetComponentsInChildren< T >( includeInactive );
			return found.Length > 0 ? found[ 0 ] : default( T );
		}

		public T[] GetComponentsInChildren< T >() { return GetComponentsInChildren< T >( false ); }

		public T[] GetComponentsInChildren< T >( bool includeInactive )
		{
			List< T > found = new List< T >();
			Collect( found, includeInactive );
			return found.ToArray();
		}

		void Collect< T >( List< T > found, bool includeInactive )
		{
			if( !includeInactive && !activeInHierarchy ) return;
			foreach( Component c in _components )
			{
				if( c is T && !c._destroyed ) found.Add( (T)(object)c );
			}
			foreach( Transform child in transform._children ) child.gameObject.Collect( found, includeInactive );
		}
	}
}
