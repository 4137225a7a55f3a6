// Shared set-up of the tests: a fresh engine, a temporary data folder, the start's scenes and its commands.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	readonly string _dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest(bool realTime = false)
	{
		Host.Reset();
		Host.RealTime = realTime;
		Debug.Quiet = true;
		Directory.CreateDirectory(_dataPath);
		Application.persistentDataPath = _dataPath;
		Scenes.Start();
		Host.Step(3);
	}

	// Runs the player's commands, as typed at the console, and answers what they printed.
	protected static string Do(params string[] lines)
	{
		return string.Concat(lines.Select(Commands.Execute));
	}

	protected static bool Logged(string text)
	{
		return Debug.Logs.Any(l => l.Contains(text));
	}

	public void Dispose()
	{
		Host.Reset();
		Host.RealTime = true;
		try { Directory.Delete(_dataPath, true); } catch (IOException) { }
	}
}
