using System;
using PixelCrushers.DialogueSystem;
using UnityEngine;

/// <summary>
/// Something that happens on the way, placed on the case map: on one of its paths it stops the walk
/// at a share of the path and offers its conversation.
/// </summary>
public class Encounter : MonoBehaviour
{
	public int conversationID;
	public bool notOnBooster;
	public string timedPathToActive = string.Empty; // path taken after the encounter's conversation, if any
	public string text = string.Empty;              // "$term" shown on the step counter panel

	public string[] paths = new string[0];          // path names ("ORIGIN_DEST") it can happen on
	[Range(0f, 1f)]
	public float pathPosition = 0.5f;               // share of the path walked when it happens
	public string luaCondition = string.Empty;      // Lua expression; it only happens while true

	/// <summary>
	/// Step of that path at which this encounter happens, or -1. The last possible step is one before
	/// the destination, and a step the player has already passed gives -1.
	/// </summary>
	public int GetEncounterStepForPath(string origin, string destination, string pathName, int destinationStep, int curSteps)
	{
		if (Array.IndexOf(paths, pathName) < 0 && Array.IndexOf(paths, origin + "_" + destination) < 0)
			return -1;

		if (luaCondition.Length > 0 && !Lua.Run(luaCondition).AsBool)
			return -1;

		int step = Mathf.Clamp(Mathf.RoundToInt(destinationStep * pathPosition), 0, destinationStep - 1);
		return step >= curSteps ? step : -1;
	}
}
