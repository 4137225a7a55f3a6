// Stand-in for the Android Java plugin com.jallelio.androidplugins.NativeDialogPlugin: prints a dialog and keeps it open
// until the host answers with a button title, sent back as OnDialogReturn like UnitySendMessage.
using System.Collections.Generic;
using UnityEngine;

namespace com.jallelio.androidplugins
{
	[JavaClass("com.jallelio.androidplugins.NativeDialogPlugin")]
	public class NativeDialogPlugin
	{
		public class Dialog
		{
			public string title, message, okButton, cancelButton, returnGameObjectName;
			public override string ToString()
			{
				return "[" + title + "] " + message + " <" + okButton + ">" + (string.IsNullOrEmpty(cancelButton) ? "" : " <" + cancelButton + ">");
			}
		}

		static readonly List<Dialog> _open = new List<Dialog>();
		static NativeDialogPlugin() { Host.OnReset += _open.Clear; }

		// The dialog in front (the last one shown and not yet answered), or null.
		public static Dialog Open { get { return _open.Count == 0 ? null : _open[_open.Count - 1]; } }

		// Host: press the button with this title on the front dialog.
		public static bool Answer(string buttonTitle)
		{
			Dialog d = Open;
			if (d == null || string.IsNullOrEmpty(buttonTitle) || (buttonTitle != d.okButton && buttonTitle != d.cancelButton))
			{
				Debug.LogWarning("[NativeDialogPlugin] No button \"" + buttonTitle + "\" on " + (d == null ? "any open dialog" : d.ToString()));
				return false;
			}
			_open.Remove(d);
			Debug.Log("[NativeDialogPlugin] Pressed <" + buttonTitle + ">");
			if (!string.IsNullOrEmpty(d.returnGameObjectName))
			{
				GameObject target = GameObject.Find(d.returnGameObjectName);
				if (target == null)
					Debug.LogWarning("[NativeDialogPlugin] SendMessage: object " + d.returnGameObjectName + " not found");
				else
					target.SendMessage("OnDialogReturn", buttonTitle);
			}
			return true;
		}

		public void Show(string title, string message, string okButton, string cancelButton, string returnGameObjectName)
		{
			var d = new Dialog { title = title, message = message, okButton = okButton, cancelButton = cancelButton, returnGameObjectName = returnGameObjectName };
			_open.Add(d);
			Debug.Log("[NativeDialogPlugin] " + d);
		}
	}
}
