using System;
using UnityEngine;

/// <summary>
/// Starts the game and runs the commands typed on standard input, one a line, printing each
/// answer after the game's own log lines; ends on quit or at the end of the input.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		HostOptions options;
		try
		{
			options = HostOptions.Parse(args);
		}
		catch (ArgumentException e)
		{
			System.Console.Error.WriteLine("error: " + e.Message);
			System.Console.Error.WriteLine("options: --speed N, --save DIR, --editor, --replay FILE, --record, --bot, --content-server URL, --mail-server HOST:PORT, --debug-draw");
			return 2;
		}

		Commands commands = new Commands(options);
		string line;
		while (!Engine.QuitRequested && (line = System.Console.ReadLine()) != null)
		{
			string answer = commands.Run(line);
			if (answer.Length > 0)
			{
				System.Console.WriteLine(answer);
			}
		}
		return 0;
	}
}
