// Stand-in for the engine's editor and component attributes (they only mark code here).
using System;

namespace UnityEngine
{
	[AttributeUsage( AttributeTargets.Field )]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage( AttributeTargets.Field, AllowMultiple = true )]
	public class HeaderAttribute : Attribute
	{
		public readonly string header;
		public HeaderAttribute( string header ) { this.header = header; }
	}

	[AttributeUsage( AttributeTargets.Field )]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min, max;
		public RangeAttribute( float min, float max ) { this.min = min; this.max = max; }
	}

	[AttributeUsage( AttributeTargets.Class )]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	/// <summary>Adding the component adds each of these types too (the engine stand-in reads Types).</summary>
	[AttributeUsage( AttributeTargets.Class, AllowMultiple = true )]
	public sealed class RequireComponent : Attribute
	{
		public Type[] Types { get; private set; }
		public RequireComponent( params Type[] types ) { Types = types; }
	}
}
