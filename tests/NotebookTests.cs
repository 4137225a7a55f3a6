using System;
using System.Linq;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;
public class DebugTests : StoryTest
{
	readonly ITestOutputHelper _o;
	public DebugTests(ITestOutputHelper o) { _o = o; }
	static NotebookScreenItem Item(NotebookItemTypes type, int id) { return UnityEngine.Object.FindObjectsOfType<NotebookScreenItem>().First(i => i.type == type && i.id == id); }
	[Fact]
	public void D1()
	{
		Conversation(14, "Quest[\"case1evidence\"].Entry_1_State = \"active\"; Quest[\"case1evidence\"].Entry_2_State = \"active\"");
		Debug.Logs.Clear();
		_o.WriteLine(Do("click Show him a piece of evidence.", "wait 1", "show"));
		Tap(Item(NotebookItemTypes.ITEM, 2));
		_o.WriteLine(Do("show", "click UseButton", "wait 1", "show", "click Point out who lied to you.", "wait 1", "show"));
		Host.Drag(Host.Find("NotebookScroll"), new Vector2(300, 0));
		_o.WriteLine(Do("wait 2", "show"));
		_o.WriteLine(string.Join(",", new[]{"Dot0","Dot1","Dot2"}.Select(d => Host.Find(d).GetComponent<Image>().sprite?.texture?.name)));
		Tap(Item(NotebookItemTypes.ITEM, 1));
		_o.WriteLine(Do("click UseButton", "wait 1", "show"));
		Host.Drag(Host.Find("NotebookScroll"), new Vector2(-300, 0));
		Tap(Item(NotebookItemTypes.PROFILE, 6));
		_o.WriteLine(Do("show", "click UseButton", "wait 1", "show"));
		_o.WriteLine("chooseEvidence=" + DialogueLua.GetVariable("chooseEvidence").AsInt);
		foreach (string l in Debug.Logs) _o.WriteLine("LOG " + l);
	}
}
