// Shared set-up of the tests: a fresh engine, a temporary data folder, the start's scenes and its commands.
using System;
using System.IO;
using System.Linq;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	readonly string _dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest(bool realTime = false)
	{
		Directory.CreateDirectory(_dataPath);
		Application.persistentDataPath = _dataPath;
		Restart(() => { Host.RealTime = realTime; Debug.Quiet = true; });
	}

	// Quits and starts the app again on the same data folder; setup runs before the start (system language, screen).
	protected static void Restart(Action setup = null)
	{
		Host.Reset();
		if (setup != null) setup();
		Scenes.Start();
		Host.Step(3);
	}

	// The player's way into case 1: a new case, the name Anna, the intro skipped, then the map. lua runs in the
	// intro's last line, as the story sets up places and tasks there.
	protected static void StartCase(string lua = null)
	{
		Do("click NewCaseButton", "wait 3", "click BuyStartButton", "type NameInputField Anna", "click NextButton", "click SkipIntroButton");
		if (lua != null) Lua.Run(lua);
		Do("click Continue", "wait 1");
	}

	protected static bool Up(string name) { return Host.Find(name) != null; }
	protected static string Text(string name) { GameObject g = Host.Find(name); return g == null ? null : g.GetComponentInChildren<Text>().text; }
	protected static int Var(string name) { return DialogueLua.GetVariable(name).AsInt; }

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
		Scenes.ARSupported = false;
		try { Directory.Delete(_dataPath, true); } catch (IOException) { }
	}
}
