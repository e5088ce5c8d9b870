// Stand-in for the engine's Transform and RectTransform: a plain hierarchy with position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal readonly List< Transform > _children = new List< Transform >();
		internal Vector3 _localPosition;
		internal Quaternion _localRotation = Quaternion.identity;
		internal Vector3 _localScale = Vector3.one;

		internal void CopyFrom( Transform old )
		{
			_localPosition = old._localPosition;
			_localRotation = old._localRotation;
			_localScale = old._localScale;
			_parent = old._parent;
			if( _parent != null ) _parent._children[ _parent._children.IndexOf( old ) ] = this;
			_children.AddRange( old._children );
			foreach( Transform child in _children ) child._parent = this;
		}

		public Transform parent
		{
			get { return _parent; }
			set { SetParent( value, true ); }
		}

		public int childCount { get { return _children.Count; } }

		public void SetParent( Transform parent ) { SetParent( parent, true ); }

		public void SetParent( Transform parent, bool worldPositionStays )
		{
			Vector3 position = this.position, scale = lossyScale;
			Quaternion rotation = this.rotation;
			if( _parent != null ) _parent._children.Remove( this );
			_parent = parent;
			if( parent != null ) parent._children.Add( this );
			if( worldPositionStays )
			{
				this.position = position;
				this.rotation = rotation;
				Vector3 by = parent == null ? Vector3.one : parent.lossyScale;
				_localScale = new Vector3( by.x == 0f ? _localScale.x : scale.x / by.x, by.y == 0f ? _localScale.y : scale.y / by.y, by.z == 0f ? _localScale.z : scale.z / by.z );
			}
			Engine.Refresh( gameObject );
		}

		public Transform GetChild( int index ) { return _children[ index ]; }
		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

		/// <summary>Finds a descendant by a "a/b/c" path of child names; inactive children count.</summary>
		public Transform Find( string path )
		{
			Transform t = this;
			foreach( string part in path.Split( '/' ) )
			{
				t = t._children.Find( c => c.name == part );
				if( t == null ) return null;
			}
			return t;
		}

		public Transform FindChild( string path ) { return Find( path ); }

		public Vector3 localPosition
		{
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return _localRotation; }
			set { _localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return _localScale; }
			set { _localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return _localRotation.eulerAngles; }
			set { _localRotation = Quaternion.Euler( value ); }
		}

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint( _localPosition ); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint( value ); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Inverse( _parent.rotation ) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler( value ); }
		}

		public Vector3 lossyScale { get { return _parent == null ? _localScale : Multiply( _parent.lossyScale, _localScale ); } }

		/// <summary>
		/// World rotation and lossyScale are applied as one step here. Under a rotated child whose
		/// parent has non-uniform scale, the result differs from the engine's chain of local
		/// matrices, which can skew: for example, parent scale (2,1,1) with a child turned 90°
		/// about z.
		/// </summary>
		public Vector3 TransformPoint( Vector3 point ) { return position + rotation * Multiply( lossyScale, point ); }
		public Vector3 InverseTransformPoint( Vector3 point ) { return Divide( Inverse( rotation ) * ( point - position ), lossyScale ); }

		static Quaternion Inverse( Quaternion q ) { return new Quaternion( -q.x, -q.y, -q.z, q.w ); }
		static Vector3 Multiply( Vector3 a, Vector3 b ) { return new Vector3( a.x * b.x, a.y * b.y, a.z * b.z ); }
		static Vector3 Divide( Vector3 a, Vector3 b ) { return new Vector3( b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z ); }
	}

	/// <summary>A UI transform; its layout values are kept as given (anchoredPosition is localPosition x, y).</summary>
	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }

		public Vector2 anchoredPosition
		{
			get { return new Vector2( _localPosition.x, _localPosition.y ); }
			set { _localPosition = new Vector3( value.x, value.y, _localPosition.z ); }
		}

		public Vector3 anchoredPosition3D
		{
			get { return _localPosition; }
			set { _localPosition = value; }
		}
	}
}
