// Stand-in for the UniAndroidPermission plugin: runtime permission checks answered from the host's Granted set.
using System;
using System.Collections.Generic;

public enum AndroidPermission { READ_EXTERNAL_STORAGE }

public static class UniAndroidPermission
{
	// Set by the host: the permissions the user grants (all by default).
	public static readonly HashSet<AndroidPermission> Granted = new HashSet<AndroidPermission>((AndroidPermission[])Enum.GetValues(typeof(AndroidPermission)));

	static UniAndroidPermission() { UnityEngine.Host.OnReset += () => { Granted.Clear(); Granted.UnionWith((AndroidPermission[])Enum.GetValues(typeof(AndroidPermission))); }; }

	public static bool IsPermitted(AndroidPermission permission) { return Granted.Contains(permission); }

	public static void RequestPremission(AndroidPermission permission, Action onAllow = null, Action onDeny = null)
	{
		bool allowed = IsPermitted(permission);
		UnityEngine.Debug.Log("[UniAndroidPermission] " + permission + (allowed ? " granted" : " denied"));
		Action answer = allowed ? onAllow : onDeny;
		if (answer != null)
			answer();
	}
}
