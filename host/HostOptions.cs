using System;
using System.Globalization;
using System.IO;

/// <summary>
/// The host's command-line options.
/// </summary>
public class HostOptions
{
	/// <summary>Game time runs Speed times real time; from 1000 up frames are not paced.</summary>
	public float Speed = 1f;
	/// <summary>Application.persistentDataPath (where PlayerPrefs live); null for a new temporary folder.</summary>
	public string SaveDir;
	public bool Editor;
	public string ReplayFile;
	public bool Record;
	public bool Bot;
	public string ContentServer;
	/// <summary>Sets AppConfig.DEBUG_DRAW (--debug-draw): the game draws its debug lines.</summary>
	public bool DebugDraw;
	/// <summary>The SMTP server the debug emailer sends to (--mail-server HOST:PORT); null keeps its own.</summary>
	public string MailHost;
	public int MailPort;

	public static HostOptions Parse(string[] args)
	{
		HostOptions options = new HostOptions();
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--speed":
					if (!float.TryParse(Value(args, ref i), NumberStyles.Float, CultureInfo.InvariantCulture, out options.Speed) || options.Speed <= 0)
					{
						throw new ArgumentException("--speed needs a number above 0");
					}
					break;
				case "--save": options.SaveDir = Value(args, ref i); break;
				case "--editor": options.Editor = true; break;
				case "--replay":
					options.ReplayFile = Value(args, ref i);
					if (!File.Exists(options.ReplayFile))
					{
						throw new ArgumentException("no replay file " + options.ReplayFile);
					}
					break;
				case "--record": options.Record = true; break;
				case "--bot": options.Bot = true; break;
				case "--content-server": options.ContentServer = Value(args, ref i); break;
				case "--debug-draw": options.DebugDraw = true; break;
				case "--mail-server":
					string server = Value(args, ref i);
					int colon = server.LastIndexOf(':');
					if (colon < 1 || !int.TryParse(server.Substring(colon + 1), out options.MailPort))
					{
						throw new ArgumentException("--mail-server needs HOST:PORT");
					}
					options.MailHost = server.Substring(0, colon);
					break;
				default: throw new ArgumentException("unknown option " + args[i]);
			}
		}
		return options;
	}

	private static string Value(string[] args, ref int i)
	{
		if (++i >= args.Length)
		{
			throw new ArgumentException(args[i - 1] + " needs a value");
		}
		return args[i];
	}
}
