// Stand-in for the Android Java plugin com.jallelio.androidplugins.NotificationPlugin: notifications are printed and kept in Calls.
using System.Collections.Generic;
using UnityEngine;

namespace com.jallelio.androidplugins
{
	[JavaClass("com.jallelio.androidplugins.NotificationPlugin")]
	public class NotificationPlugin
	{
		// Every call in order: "TriggerNotification: <title> | <text>" or "CancelNotification".
		public static readonly List<string> Calls = new List<string>();
		static NotificationPlugin() { Host.OnReset += Calls.Clear; }

		public void TriggerNotification(string title, string text) { Record("TriggerNotification: " + title + " | " + text); }

		public void CancelNotification() { Record("CancelNotification"); }

		static void Record(string call)
		{
			Calls.Add(call);
			Debug.Log("[NotificationPlugin] " + call);
		}
	}
}
