// Stand-in for the engine's UnityEngine.Object: names, null-when-destroyed, Destroy, Instantiate and Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal string _name = "";
		[NonSerialized] internal bool _destroyed;

		public string name
		{
			get { return NameOwner()._name; }
			set { NameOwner()._name = value; }
		}

		internal virtual Object NameOwner() { return this; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal static bool IsNull( Object o ) { return ReferenceEquals( o, null ) || o._destroyed; }

		public static implicit operator bool( Object o ) { return !IsNull( o ); }

		public static bool operator ==( Object a, Object b )
		{
			bool aNull = IsNull( a ), bNull = IsNull( b );
			return aNull || bNull ? aNull && bNull : ReferenceEquals( a, b );
		}

		public static bool operator !=( Object a, Object b ) { return !( a == b ); }

		public static void Destroy( Object obj ) { Destroy( obj, 0f ); }

		public static void Destroy( Object obj, float t )
		{
			if( !IsNull( obj ) ) Engine.QueueDestroy( obj, Time.time + Math.Max( 0f, t ) );
		}

		public static void DestroyImmediate( Object obj ) { Engine.DestroyNow( obj ); }

		public static T FindObjectOfType< T >() where T : Object { return (T)FindObjectOfType( typeof( T ) ); }

		public static Object FindObjectOfType( Type type )
		{
			foreach( Component c in Engine.SceneComponents( type ) ) return c;
			return null;
		}

		public static T[] FindObjectsOfType< T >() where T : Object
		{
			List< T > found = new List< T >();
			foreach( Component c in Engine.SceneComponents( typeof( T ) ) ) found.Add( (T)(Object)c );
			return found.ToArray();
		}

		// ---- Instantiate: clones the whole hierarchy; Object refs into it point at the clones ----

		public static Object Instantiate( Object original ) { return Clone( original, null, null, null ); }
		public static T Instantiate< T >( T original ) where T : Object { return (T)Clone( original, null, null, null ); }
		public static T Instantiate< T >( T original, Transform parent ) where T : Object { return (T)Clone( original, parent, null, null ); }
		public static T Instantiate< T >( T original, Vector3 position, Quaternion rotation ) where T : Object { return (T)Clone( original, null, position, rotation ); }

		static readonly object Skip = new object();

		static Object Clone( Object original, Transform parent, Vector3? position, Quaternion? rotation )
		{
			if( IsNull( original ) ) throw new ArgumentException( "The Object you want to instantiate is null." );
			GameObject source = original is GameObject ? (GameObject)original : original is Component ? ( (Component)original ).gameObject : null;
			if( source == null )
			{
				// An asset such as a ScriptableObject is copied shallowly here, so its lists and
				// other referenced objects stay shared with the original; the engine copies such
				// an asset's serialised data into new objects.
				Object copy = (Object)original.MemberwiseClone();
				copy._name = original._name + "(Clone)";
				return copy;
			}
			Dictionary< object, object > map = new Dictionary< object, object >( ReferenceEqualityComparer.Instance );
			GameObject clone;
			Engine.Defer++;
			try
			{
				clone = CloneTree( source, map );
				foreach( KeyValuePair< object, object > pair in new List< KeyValuePair< object, object > >( map ) )
				{
					if( pair.Key is Component ) CopyFields( pair.Key, pair.Value, pair.Key.GetType(), map );
				}
				Transform t = clone.transform;
				t._localPosition = source.transform.position;
				t._localRotation = source.transform.rotation;
				clone._name = source._name + "(Clone)";
				if( parent != null ) t.SetParent( parent, false );
				if( position.HasValue ) t.position = position.Value;
				if( rotation.HasValue ) t.rotation = rotation.Value;
			}
			finally
			{
				Engine.Defer--;
			}
			Engine.Refresh( clone );
			return (Object)map[ original ];
		}

		static GameObject CloneTree( GameObject source, Dictionary< object, object > map )
		{
			GameObject clone = new GameObject( source.transform.GetType(), source._name );
			clone._activeSelf = source._activeSelf;
			clone.tag = source.tag;
			clone.layer = source.layer;
			map[ source ] = clone;
			map[ source.transform ] = clone.transform;
			foreach( Component c in source._components )
			{
				if( !( c is Transform ) ) map[ c ] = clone.AddComponentRaw( c.GetType() );
			}
			foreach( Transform child in source.transform._children )
			{
				Transform childClone = CloneTree( child.gameObject, map ).transform;
				childClone._parent = clone.transform;
				clone.transform._children.Add( childClone );
			}
			return clone;
		}

		// Fields declared by the game's own types copy as the engine serialises them (public ones; a
		// value the engine can't serialise stays as the clone's initialiser made it); the stand-ins'
		// fields all copy, so they keep their state. Lists, arrays and [Serializable] classes deep-copy.
		static void CopyFields( object from, object to, Type type, Dictionary< object, object > map )
		{
			for( Type t = type; t != null && t != typeof( Object ) && t != typeof( object ); t = t.BaseType )
			{
				bool game = t.Assembly != typeof( Object ).Assembly;
				foreach( FieldInfo f in t.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
				{
					// Private fields of the game's types are skipped even when marked
					// [SerializeField], so they keep the clone's initial values; the engine copies
					// those fields on Instantiate.
					if( f.IsDefined( typeof( NonSerializedAttribute ), false ) || ( game && ( !f.IsPublic || f.IsInitOnly ) ) ) continue;
					object value = CopyValue( f.GetValue( from ), map, game );
					if( value != Skip ) f.SetValue( to, value );
				}
			}
		}

		static object CopyValue( object value, Dictionary< object, object > map, bool game )
		{
			if( value == null || value is string ) return value;
			object mapped;
			if( value is Object ) return map.TryGetValue( value, out mapped ) ? mapped : value;
			Type type = value.GetType();
			if( type.IsValueType ) return value;
			// A delegate is set to null in the clone, which overwrites any initialiser value; the
			// engine does not serialise delegates, so its clone keeps what the field initialiser
			// made.
			if( value is Delegate ) return null;
			for( Type t = type; t != null; t = t.BaseType )
			{
				// Any UnityEvent comes out as a new empty event, so listeners on the original are
				// dropped; the engine copies an event's persistent listeners.
				if( t.Namespace == "UnityEngine.Events" ) return Activator.CreateInstance( type );
			}
			if( map.TryGetValue( value, out mapped ) ) return mapped;
			Array array = value as Array;
			if( array != null )
			{
				Array copy = Array.CreateInstance( type.GetElementType(), array.Length );
				map[ value ] = copy;
				for( int i = 0; i < array.Length; i++ ) copy.SetValue( CopyValue( array.GetValue( i ), map, game ), i );
				return copy;
			}
			if( value is IList && type.IsGenericType )
			{
				IList list = (IList)Activator.CreateInstance( type );
				map[ value ] = list;
				foreach( object item in (IList)value )
				{
					if( !( item is Delegate ) ) list.Add( CopyValue( item, map, game ) );
				}
				return list;
			}
			if( value is IDictionary && type.IsGenericType && !game )
			{
				IDictionary dictionary = (IDictionary)Activator.CreateInstance( type );
				map[ value ] = dictionary;
				foreach( DictionaryEntry entry in (IDictionary)value ) dictionary[ entry.Key ] = CopyValue( entry.Value, map, game );
				return dictionary;
			}
			if( !( value is IEnumerable ) && type.IsDefined( typeof( SerializableAttribute ), false ) )
			{
				object copy = type.GetConstructor( Type.EmptyTypes ) != null ? Activator.CreateInstance( type ) : RuntimeHelpers.GetUninitializedObject( type );
				map[ value ] = copy;
				CopyFields( value, copy, type, map );
				return copy;
			}
			return game ? Skip : value;
		}
	}

	/// <summary>An asset made in code (not in the scene).</summary>
	public class ScriptableObject : Object
	{
		public static T CreateInstance< T >() where T : ScriptableObject { return (T)Activator.CreateInstance( typeof( T ), true ); }
	}
}
