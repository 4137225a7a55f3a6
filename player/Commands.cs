// The player's typed commands, one a line; Execute answers with the text to print, and the game goes on after a wrong one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using com.jallelio.androidplugins;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Commands
{
	public const string Help =
		"Commands:\n" +
		"  click <name>          press a button (by object name or label) or a clickable object\n" +
		"  tap <place>           tap a place on the map (a Location by name); tap screen: the middle of the screen\n" +
		"  type <field> <text>   type into an input field\n" +
		"  drag <name> <dx> <dy> drag an object by that many pixels (the notebook's pages, the minigame's map)\n" +
		"  swipe <dx> <dy>       move one finger across the screen (pans the map, the AR view, turns a look-around view)\n" +
		"  pinch <d>             move two fingers d pixels apart (d > 0) or together (zooms the map)\n" +
		"  key escape|up|down    press the back key / hold an arrow key for a second\n" +
		"  walk <n>              walk n steps (the pedometer counts them)\n" +
		"  wait <seconds>        let time pass\n" +
		"  answer <button>       answer the open dialog with a button title\n" +
		"  focus off|on          take the app's focus away and back\n" +
		"  show                  the screen: what is up, its texts and buttons\n" +
		"  help, quit\n";

	/// <summary>
	/// Set by quit or exit and never cleared in this class, so once true it stays true; Execute
	/// still answers any later lines.
	/// </summary>
	public static bool QuitRequested { get; private set; }
	/// <summary>
	/// The count Settle passes to Host.Step after each action command, whatever text that command
	/// returned.
	/// </summary>
	const int SettleFrames = 3;

	public static string Execute(string line)
	{
		// A null line counts as empty. Blank lines and lines starting with # return an empty
		// string without touching the game, so a script of commands can carry its own notes.
		line = (line ?? string.Empty).Trim();
		if (line.Length == 0 || line.StartsWith("#"))
			return string.Empty;
		// Split at the first space only, so the argument keeps its inner spaces: "type
		// NameInputField Anna Lee" gives cmd "type" and arg "NameInputField Anna Lee". Only cmd is
		// lowercased.
		string[] p = line.Split(new[] { ' ' }, 2);
		string cmd = p[0].ToLowerInvariant(), arg = p.Length > 1 ? p[1].Trim() : string.Empty;
		try
		{
			// Commands that act on the game go through Settle. Show, help, quit and argument
			// errors return at once, and wait and escape call Host.Run instead.
			switch (cmd)
			{
				case "click": return Settle(Click(arg));
				case "tap": return Settle(Tap(arg));
				case "type": return Settle(Type(arg));
				case "drag": return Settle(Drag(arg));
				case "swipe": return Settle(Swipe(arg));
				case "pinch": return Settle(Pinch(arg));
				case "key":
					// Up and down match in any case. The key is held through one second of
					// Host.Run and released before the settle frames.
					if (arg.Equals("up", StringComparison.OrdinalIgnoreCase) || arg.Equals("down", StringComparison.OrdinalIgnoreCase))
					{
						KeyCode k = arg.Equals("up", StringComparison.OrdinalIgnoreCase) ? KeyCode.UpArrow : KeyCode.DownArrow;
						Host.HoldKey(k, true);
						Host.Run(1);
						Host.HoldKey(k, false);
						return Settle("Held the " + arg.ToLowerInvariant() + " arrow for 1 s.\n");
					}
					// Back is accepted as a second name for escape.
					if (!arg.Equals("escape", StringComparison.OrdinalIgnoreCase) && !arg.Equals("back", StringComparison.OrdinalIgnoreCase))
						return "Unknown key '" + arg + "': escape, up or down.\n";
					Host.PressKey(KeyCode.Escape);
					Host.Run(0.4f); // the back button acts 0.2 s after the press
					return "Pressed escape.\n";
				case "walk":
					int steps;
					// Zero, negative and non-integer counts are refused before
					// PedometerPlugin.FeedSteps is reached.
					if (!int.TryParse(arg, out steps) || steps <= 0)
						return "walk needs a number of steps, e.g. walk 100\n";
					PedometerPlugin.FeedSteps(steps);
					return Settle("Walked " + steps + " steps.\n");
				case "wait":
					float secs;
					// Parsed with the invariant culture, so 2.5 means two and a half seconds
					// whatever the device locale. Zero is allowed; negatives are refused.
					if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out secs) || secs < 0)
						return "wait needs seconds, e.g. wait 2\n";
					Host.Run(secs);
					return "Waited " + secs.ToString(CultureInfo.InvariantCulture) + " s.\n";
				case "answer": return Settle(Answer(arg));
				case "focus":
					// Unlike key, on and off must be lower case here.
					if (arg != "on" && arg != "off")
						return "focus needs on or off\n";
					Host.SetFocus(arg == "on");
					return Settle("Focus " + arg + ".\n");
				case "show": return Show();
				case "help": return Help;
				case "quit":
				case "exit":
					QuitRequested = true;
					return "Bye.\n";
				// The command is echoed as typed, not lowercased.
				default: return "Unknown command '" + p[0] + "'. Type help for the commands.\n";
			}
		}
		catch (Exception e)
		{
			// An exception from a handler or the host ends only this command, and its message
			// becomes the reply.
			return "Command failed: " + e.Message + "\n";
		}
	}

	/// <summary>
	/// Calls Host.Step with SettleFrames before handing back the text, even when that text is an
	/// error message. Every command routed here therefore makes the same call.
	/// </summary>
	static string Settle(string result)
	{
		Host.Step(SettleFrames);
		return result;
	}

	static string Click(string name)
	{
		if (name.Length == 0)
			return "click needs a button name; show lists them.\n";
		// An object of a 3D scene is tapped, as on a device: a touch begins and ends on it, and the click comes with the end.
		GameObject world = Host.Find(name);
		// Only objects without a RectTransform get the touch, and only while a main camera can map
		// their world position to the screen. The click below is tried either way.
		if (world != null && world.GetComponent<RectTransform>() == null && Camera.main != null)
		{
			Vector2 at = Camera.main.WorldToScreenPoint(world.transform.position);
			Host.Touch(at, TouchPhase.Began);
			Host.Step();
			Host.Touch(at, TouchPhase.Ended);
		}
		// Host.Click is tried first with the name exactly as typed. The search below runs only
		// when it returns false.
		if (Host.Click(name))
			return "Clicked " + name + ".\n";
		// By name in another case, or by the label a player reads.
		foreach (MonoBehaviour c in Clickables())
		{
			Button b = c as Button;
			if (c.gameObject.name.Equals(name, StringComparison.OrdinalIgnoreCase) || (b != null && Label(b).Equals(name, StringComparison.OrdinalIgnoreCase)))
			{
				if (b != null && !b.IsInteractable())
					return "The button " + name + " is disabled.\n";
				// The click is sent straight to the object's pointer-click handler. Its position
				// is the object's world position cut to two dimensions.
				var ed = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, clickCount = 1, position = c.transform.position };
				ExecuteEvents.Execute(c.gameObject, ed, ExecuteEvents.pointerClickHandler);
				return "Clicked " + name + ".\n";
			}
		}
		return "No button '" + name + "' on the screen. Buttons: " + string.Join(", ", ButtonNames()) + "\n";
	}

	static string Tap(string place)
	{
		// Screen is matched in any case and taps Middle, so a Location named screen cannot be
		// tapped by its name.
		if (place.Equals("screen", StringComparison.OrdinalIgnoreCase))
		{
			Host.Tap(Middle);
			return "Tapped the screen.\n";
		}
		// Any active Location with the name counts, whatever its mode, while the list in the reply
		// shows only available ones.
		foreach (Location l in Object.FindObjectsOfType<Location>())
			if (l.name.Equals(place, StringComparison.OrdinalIgnoreCase) && l.gameObject.activeInHierarchy)
			{
				Host.MouseDown(l.gameObject);
				return "Tapped " + l.name + ".\n";
			}
		List<string> names = Places();
		// An empty Places list, which an active map with no available places also gives, is
		// reported as the map not being on the screen.
		return names.Count == 0 ? "The map is not on the screen.\n" : "No place '" + place + "' on the map. Places: " + string.Join(", ", names) + "\n";
	}

	static string Type(string arg)
	{
		// The field name is the first word, and everything after the first space is the text,
		// spaces included. With no text, an empty string goes to Host.Type.
		string[] p = arg.Split(new[] { ' ' }, 2);
		if (p[0].Length == 0)
			return "type needs a field and a text, e.g. type NameInputField Anna\n";
		string text = p.Length > 1 ? p[1] : string.Empty;
		if (Host.Type(p[0], text))
			return "Typed into " + p[0] + ".\n";
		var fields = new List<string>();
		foreach (InputField f in Object.FindObjectsOfType<InputField>())
			if (f.gameObject.activeInHierarchy) fields.Add(f.gameObject.name);
		return "No input field '" + p[0] + "' on the screen. Fields: " + (fields.Count == 0 ? "none" : string.Join(", ", fields)) + "\n";
	}

	static string Drag(string arg)
	{
		// Exactly three space-separated parts are needed; a double space yields an empty part, so
		// the count or the parse fails. For example, drag NotebookScroll -300 0 passes (-300, 0)
		// to Host.Drag.
		string[] p = arg.Split(' ');
		float dx, dy;
		if (p.Length != 3 || !float.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dx) || !float.TryParse(p[2], NumberStyles.Float, CultureInfo.InvariantCulture, out dy))
			return "drag needs an object and two numbers, e.g. drag NotebookScroll -300 0\n";
		GameObject g = Host.Find(p[0]);
		// A missing object and a false from Host.Drag give the same reply.
		if (g == null || !Host.Drag(g, new Vector2(dx, dy)))
			return "Nothing to drag named '" + p[0] + "' on the screen.\n";
		return "Dragged " + p[0] + ".\n";
	}

	/// <summary>
	/// Half the screen size in floats, so an odd width keeps its half pixel: a width of 1081 gives
	/// x 540.5.
	/// </summary>
	static Vector2 Middle { get { return new Vector2(Screen.width / 2f, Screen.height / 2f); } }

	static string Swipe(string arg)
	{
		string[] p = arg.Split(' ');
		float dx, dy;
		if (p.Length != 2 || !float.TryParse(p[0], NumberStyles.Float, CultureInfo.InvariantCulture, out dx) || !float.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dy))
			return "swipe needs two numbers of pixels, e.g. swipe -200 0\n";
		// The stroke is centred on Middle. On a 1080 by 1920 screen, swipe -200 0 runs from (640,
		// 960) to (440, 960).
		Host.Drag(Middle - new Vector2(dx, dy) / 2, Middle + new Vector2(dx, dy) / 2);
		return "Swiped.\n";
	}

	// Two fingers on a line through the middle, each moving d/2 pixels (apart for d > 0); they never cross.
	static string Pinch(string arg)
	{
		float d;
		if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
			return "pinch needs a number of pixels, e.g. pinch 200 (apart) or pinch -200 (together)\n";
		// Choosing from this way keeps each finger at least 50 px from Middle at the end. Pinch
		// 200 moves each finger from 150 to 250 px, pinch -200 from 150 to 50, and pinch -400
		// starts at 250, so it too ends at 50.
		float from = Math.Max(150, 50 - d / 2);
		const int steps = 5;
		// Seven frames: i = 0 begins both touches, i = 1 to 5 move them in equal fifths, and i = 6
		// ends them at the final radius because Math.Min caps i at steps.
		for (int i = 0; i <= steps + 1; i++)
		{
			float r = from + d / 2 * Math.Min(i, steps) / steps;
			TouchPhase phase = i == 0 ? TouchPhase.Began : i > steps ? TouchPhase.Ended : TouchPhase.Moved;
			Host.Touch(Middle - new Vector2(r, 0), phase, 0);
			Host.Touch(Middle + new Vector2(r, 0), phase, 1);
			Host.Step();
		}
		return "Pinched.\n";
	}

	static string Answer(string title)
	{
		NativeDialogPlugin.Dialog d = NativeDialogPlugin.Open;
		if (d == null)
			return "No dialog is open.\n";
		// A title matching ok or cancel in any case is replaced by the dialog's own spelling.
		// Empty button titles never match, and an unmatched title is passed on as typed.
		foreach (string b in new[] { d.okButton, d.cancelButton })
			if (!string.IsNullOrEmpty(b) && b.Equals(title, StringComparison.OrdinalIgnoreCase))
				title = b;
		return NativeDialogPlugin.Answer(title) ? "Answered " + title + ".\n" : "The dialog has no button '" + title + "': " + d + "\n";
	}

	public static string Show()
	{
		var sb = new StringBuilder();
		// Without a GUIController, the screen reads as loading unless the StartScreen object is
		// active; the next check turns that case into plain StartScreen.
		string screen = GUIController.Instance != null ? GUIController.Instance.CurrentScreenID.ToString() : "StartScreen (loading)";
		if (StartScreen.Instance != null && StartScreen.Instance.gameObject.activeInHierarchy && GUIController.Instance == null)
			screen = "StartScreen";
		sb.Append("Screen: ").Append(screen);
		if (IosUiSupport.Instance != null) // the GUI chosen for the device
			sb.Append(IosUiSupport.Instance.IsDeviceTablet ? " (tablet GUI, " : " (phone GUI, ").Append(Screen.orientation).Append(')');
		sb.Append('\n');
		NativeDialogPlugin.Dialog d = NativeDialogPlugin.Open;
		if (d != null)
			sb.Append("Dialog: ").Append(d).Append('\n');
		var texts = new List<string>();
		foreach (string t in Host.ActiveTexts())
			texts.Add(t.Replace("\n", " / "));
		sb.Append("Texts: ").Append(texts.Count == 0 ? "none" : string.Join(" | ", texts)).Append('\n');
		sb.Append("Buttons: ").Append(string.Join(", ", ButtonNames())).Append('\n');
		var fields = new List<string>();
		foreach (InputField f in Object.FindObjectsOfType<InputField>())
			if (f.gameObject.activeInHierarchy) fields.Add(f.gameObject.name + " \"" + f.text + "\"");
		if (fields.Count > 0)
			sb.Append("Fields: ").Append(string.Join(", ", fields)).Append('\n');
		List<string> places = Places();
		// The map line appears only when Places found available locations. That also means
		// MapController.Instance exists and is active, so m is not null here.
		if (places.Count > 0)
		{
			MapController m = MapController.Instance;
			sb.Append("Map: at ").Append(m.CurrentLocation != null ? m.CurrentLocation.name : "?");
			if (m.DestinationLocation != null)
				sb.Append(", going to ").Append(m.DestinationLocation.name);
			// The map camera is reached through the CameraZoomPinch on the map's object. Its size
			// is printed with at most one decimal, for example 7.46 as 7.5 and 5 as 5.
			Camera view = m.GetComponent<CameraZoomPinch>().mapCamera;
			sb.Append(", steps ").Append(m.AvailableSteps).Append(", view at ").Append((Vector2)view.transform.position).Append(" size ")
				.Append(view.orthographicSize.ToString("0.#", CultureInfo.InvariantCulture)).Append(". Places: ").Append(string.Join(", ", places)).Append('\n');
		}
		GameObject wife = Host.Find("Wife"), spot = Host.Find("LightSpot");
		if (wife != null && spot != null) // what the player sees in the search: where she stands from the light
			sb.Append("Search: she is ").Append((Vector2)(wife.transform.position - spot.transform.position)).Append(" px from the light spot\n");
		if (GUI.Drawn.Count > 0) // what the scripts' OnGUI drew in the last frame
			sb.Append("GUI: ").Append(string.Join(" | ", GUI.Drawn)).Append('\n');
		return sb.ToString();
	}

	static List<string> Places()
	{
		var list = new List<string>();
		// Empty when the map object is missing or inactive.
		if (MapController.Instance == null || !MapController.Instance.gameObject.activeInHierarchy)
			return list;
		foreach (Location l in MapController.Instance.LocationList)
			if (l != null && l.gameObject.activeInHierarchy && l.Mode == LocationMode.AVAILABLE)
				list.Add(l.name);
		return list;
	}

	// Active, enabled objects that take clicks: buttons and the scenes' clickable things.
	static List<MonoBehaviour> Clickables()
	{
		var list = new List<MonoBehaviour>();
		// FindObjectsOfType skips inactive objects, and isActiveAndEnabled also drops disabled
		// components. Any behaviour implementing IPointerClickHandler counts, not only buttons.
		foreach (MonoBehaviour c in Object.FindObjectsOfType<MonoBehaviour>())
			if (c is IPointerClickHandler && c.isActiveAndEnabled) list.Add(c);
		list.Reverse(); // later objects are drawn in front
		return list;
	}

	static List<string> ButtonNames()
	{
		var list = new List<string>();
		foreach (MonoBehaviour c in Clickables())
		{
			Button b = c as Button;
			// Entries read like NextButton "Next". The label is added only when it is non-empty
			// and differs from the object name, and a disabled button shows (disabled) instead of
			// its label.
			string n = c.gameObject.name, l = b != null ? Label(b) : string.Empty;
			if (b != null && !b.IsInteractable()) n += " (disabled)";
			else if (l.Length > 0 && l != c.gameObject.name) n += " \"" + l + "\"";
			list.Add(n);
		}
		// Clickables already reversed its list, so reversing again restores the order
		// FindObjectsOfType returned.
		list.Reverse();
		return list;
	}

	static string Label(Button b)
	{
		// GetComponentInChildren looks at the button's own object before its children.
		Text t = b.GetComponentInChildren<Text>();
		if (t == null) t = b.GetComponent<Text>();
		NotebookScreenItem item = b.GetComponent<NotebookScreenItem>(); // a picture-only evidence item: what its picture shows
		// The notebook item's shortDescription is used only when the text is missing or empty.
		if ((t == null || t.text.Length == 0) && item != null && !string.IsNullOrEmpty(item.shortDescription))
			return item.shortDescription;
		// Newlines become spaces, so a label can be matched against a one-line command.
		return t != null ? t.text.Replace("\n", " ") : string.Empty;
	}
}
