// Stand-in for the engine's analytics service: each custom event is printed and kept in Analytics.Events.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok,
		NotInitialized,
		AnalyticsDisabled,
		TooManyItems,
		SizeLimitReached,
		TooManyRequests,
		InvalidData,
		UnsupportedPlatform
	}

	public static class Analytics
	{
		/// <summary>Every custom event sent, in order: its name and a copy of its values.</summary>
		public static readonly List< KeyValuePair< string, Dictionary< string, object > > > Events = new List< KeyValuePair< string, Dictionary< string, object > > >();

		public static AnalyticsResult CustomEvent( string customEventName, IDictionary< string, object > eventData )
		{
			Dictionary< string, object > values = eventData == null ? new Dictionary< string, object >() : new Dictionary< string, object >( eventData );
			lock( Events ) { Events.Add( new KeyValuePair< string, Dictionary< string, object > >( customEventName, values ) ); }
			System.Console.WriteLine( "Analytics: " + customEventName + " {" + string.Join( ", ", values.Select( v => v.Key + "=" + v.Value ) ) + "}" );
			return AnalyticsResult.Ok;
		}
	}
}
