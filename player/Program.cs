// The start: loads the start scene, runs the frames in real time and reads the player's commands from the console.
using System;
using System.Collections.Concurrent;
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
		Scenes.Start();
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
}
