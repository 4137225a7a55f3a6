// The start: loads the start scene, runs the frames in real time and reads the player's commands from the console.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Console.WriteLine("Detective walk - type help for the commands.");
		// PLAYER_TRACE=1 prints the stack trace of every exception the game logs.
		if (Environment.GetEnvironmentVariable("PLAYER_TRACE") == "1")
			Application.logMessageReceived += (msg, trace, type) => { if (type == LogType.Exception) Console.WriteLine(trace); };
		SetUpDevice(args);
		Scenes.Start();
		Host.Step(); // the first frame: the scripts' Start runs before the first command
		var lines = new BlockingCollection<string>();
		var reader = new Thread(() =>
		{
			string l;
			while ((l = Console.ReadLine()) != null) lines.Add(l);
			lines.CompleteAdding();
		}) { IsBackground = true };
		reader.Start();
		while (!Commands.QuitRequested && !Host.QuitRequested)
		{
			string line;
			if (lines.TryTake(out line))
			{
				Console.WriteLine("> " + line);
				Console.Write(Commands.Execute(line));
			}
			else if (lines.IsCompleted)
				break;
			else
				Host.Step();
		}
	}

	// The device the game runs on: the system language from the machine's locale (LANG, e.g. de_DE.UTF-8 is German),
	// a tablet's screen with --tablet, ARKit with --ar; otherwise an English phone without AR.
	static void SetUpDevice(string[] args)
	{
		string code = (Environment.GetEnvironmentVariable("LANG") ?? string.Empty).Split('_', '.')[0];
		SystemLanguage language;
		try
		{
			if (code.Length == 2 && Enum.TryParse(CultureInfo.GetCultureInfo(code).EnglishName, out language))
				Application.systemLanguage = language;
		}
		catch (CultureNotFoundException) { }
		foreach (string a in args)
		{
			if (a == "--tablet")
			{
				Screen.width = 2560; // 2560 x 1600 px at 320 dpi: 9.4 inches
				Screen.height = 1600;
				Screen.dpi = 320f;
			}
			else if (a == "--ar")
				Scenes.ARSupported = true;
			else
				Console.WriteLine("Unknown option " + a + ": the options are --tablet and --ar.");
		}
	}
}
