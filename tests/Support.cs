using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game through the host's own scene and commands, with a fresh save folder unless one
/// is given, and everything printed (log lines, URLs, analytics) captured in Output.
/// </summary>
public class Game : IDisposable
{
	public readonly Commands Host;
	public readonly HostOptions Options;
	private readonly StringWriter _output = new StringWriter();
	private readonly TextWriter _previous = System.Console.Out;

	public Game(string save = null, Action<HostOptions> configure = null)
	{
		Options = new HostOptions { Speed = 100000f, SaveDir = save ?? NewFolder() };
		if (configure != null)
		{
			configure(Options);
		}
		// The host finds Assets/ above the current folder: the repository's, unless a test moved it.
		if (!Directory.Exists(Path.Combine(Directory.GetCurrentDirectory(), "Assets")))
		{
			Directory.SetCurrentDirectory(RepoRoot());
		}
		System.Console.SetOut(TextWriter.Synchronized(_output));
		UnityEngine.Analytics.Analytics.Events.Clear();
		Host = new Commands(Options);
	}

	public static string RepoRoot([CallerFilePath] string here = "")
	{
		return Path.GetDirectoryName(Path.GetDirectoryName(here));
	}

	public static string NewFolder()
	{
		return Directory.CreateTempSubdirectory("game-test-").FullName;
	}

	/// <summary>Runs each command line and returns their answers, one a line.</summary>
	public string Run(params string[] lines)
	{
		StringBuilder answers = new StringBuilder();
		foreach (string line in lines)
		{
			answers.AppendLine(Host.Run(line));
		}
		return answers.ToString();
	}

	public string Output { get { return _output.ToString(); } }

	public void Dispose()
	{
		Engine.Reset();
		System.Console.SetOut(_previous);
	}
}
