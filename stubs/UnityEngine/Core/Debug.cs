// Stand-in for the engine's Debug: log lines to standard output with the log events, and the frame's drawn lines.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>A line drawn by DrawLine; kept until the frame after its duration ends.</summary>
		public struct Line
		{
			public Vector3 Start, End;
			public Color Color;
			public float Until;
		}

		static readonly object _lock = new object();
		static readonly List< Action > _queued = new List< Action >();

		public static readonly List< Line > Lines = new List< Line >();
		public static bool isDebugBuild { get; set; } = true;

		public static void Log( object message ) { Write( LogType.Log, message ); }
		public static void LogWarning( object message ) { Write( LogType.Warning, message ); }
		public static void LogError( object message ) { Write( LogType.Error, message ); }

		public static void LogException( Exception exception )
		{
			string trace = exception.StackTrace ?? "";
			int end = trace.IndexOf( '\n' );
			string where = end > 0 ? trace.Substring( 0, end ).Trim() : trace.Trim();
			Emit( LogType.Exception, exception.GetType().Name + ": " + exception.Message, trace, where.Length > 0 ? " (" + where + ")" : "" );
		}

		/// <summary>
		/// depthTest is ignored and nothing is drawn, whereas Unity draws the line in the Scene
		/// view and hides occluded parts when depthTest is set; here the line only sits in Lines
		/// until BeginFrame drops it once Time.time passes Until.
		/// </summary>
		public static void DrawLine( Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true )
		{
			lock( _lock ) Lines.Add( new Line { Start = start, End = end, Color = color, Until = Time.time + duration } );
		}

		static void Write( LogType type, object message ) { Emit( type, message == null ? "Null" : message.ToString(), Environment.StackTrace, "" ); }

		static void Emit( LogType type, string condition, string stackTrace, string suffix )
		{
			string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "WARNING: " : "ERROR: ";
			WriteLine( prefix + condition + suffix );
			Application.RaiseLog( condition, stackTrace, type, true );
			if( Engine.MainThread == 0 || Engine.MainThread == Environment.CurrentManagedThreadId )
			{
				Application.RaiseLog( condition, stackTrace, type, false );
				return;
			}
			lock( _lock ) _queued.Add( () => Application.RaiseLog( condition, stackTrace, type, false ) );
		}

		internal static void WriteLine( string line )
		{
			lock( _lock ) System.Console.WriteLine( line );
		}

		/// <summary>Drops lines whose time is over and sends the log events of lines other threads wrote.</summary>
		internal static void BeginFrame()
		{
			Action[] queued;
			lock( _lock )
			{
				Lines.RemoveAll( l => l.Until < Time.time );
				queued = _queued.ToArray();
				_queued.Clear();
			}
			foreach( Action a in queued ) a();
		}

		internal static void Reset()
		{
			lock( _lock )
			{
				Lines.Clear();
				_queued.Clear();
			}
		}
	}
}
