// Stand-in for the engine's Application: platform and paths the host sets, the log events, OpenURL and Quit.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback( string condition, string stackTrace, LogType type );

		/// <summary>Raised on the main thread for each log line (lines from other threads at the next frame).</summary>
		public static event LogCallback logMessageReceived;
		/// <summary>Raised on the logging thread for each log line.</summary>
		public static event LogCallback logMessageReceivedThreaded;

		static string _streamingAssetsPath;

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isEditor { get; set; }
		public static bool isPlaying { get { return true; } }
		public static bool isWebPlayer { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string dataPath { get; set; } = Path.GetFullPath( "Assets" );
		public static string persistentDataPath { get; set; } = Path.Combine( Path.GetTempPath(), "standin-persistent" );

		public static string streamingAssetsPath
		{
			get { return _streamingAssetsPath ?? dataPath + "/StreamingAssets"; }
			set { _streamingAssetsPath = value; }
		}

		/// <summary>The browser's stand-in: prints the address.</summary>
		public static void OpenURL( string url ) { Debug.WriteLine( "OpenURL: " + url ); }

		public static void Quit() { Engine.Quit(); }

		internal static void RaiseLog( string condition, string stackTrace, LogType type, bool threaded )
		{
			LogCallback handler = threaded ? logMessageReceivedThreaded : logMessageReceived;
			if( handler == null ) return;
			try
			{
				handler( condition, stackTrace, type );
			}
			catch( Exception e )
			{
				Debug.WriteLine( "ERROR: log handler failed: " + e.Message );
			}
		}

		internal static void Reset()
		{
			logMessageReceived = null;
			logMessageReceivedThreaded = null;
			targetFrameRate = -1;
		}
	}
}
