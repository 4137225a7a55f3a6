// Stand-in for the Android Java classes com.unity3d.player.UnityPlayer, android.app.Activity and android.content.Intent:
// the current activity prints the activities it is asked to start.
using UnityEngine;

namespace com.unity3d.player
{
	[JavaClass("com.unity3d.player.UnityPlayer")]
	public class UnityPlayer
	{
		static readonly android.app.Activity _activity = new android.app.Activity();
		public static android.app.Activity currentActivity { get { return _activity; } }
	}
}

namespace android.app
{
	[JavaClass("android.app.Activity")]
	public class Activity
	{
		public void startActivity(android.content.Intent intent) { Debug.Log("[Activity] startActivity " + intent); }
	}
}

namespace android.content
{
	[JavaClass("android.content.Intent")]
	public class Intent
	{
		public readonly string action;
		public Intent(string action) { this.action = action; }
		public override string ToString() { return "Intent(" + action + ")"; }
	}
}
