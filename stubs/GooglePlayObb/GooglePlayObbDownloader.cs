// Stand-in for the Google Play OBB downloader plugin: the expansion folder lies under Application.persistentDataPath
// and the main OBB is there when its file exists.
using System.IO;
using UnityEngine;

public interface IGooglePlayObbDownloader
{
	string PublicKey { get; set; }
	string GetExpansionFilePath();
	string GetMainOBBPath();
	void FetchOBB();
}

public static class GooglePlayObbDownloadManager
{
	// The app's version code, part of the OBB file name (main.<versionCode>.<package>.obb).
	public static int VersionCode = 1;

	public static IGooglePlayObbDownloader GetGooglePlayObbDownloader() { return new Downloader(); }

	// The main OBB's full path, where the host puts the file to make it present.
	public static string MainObbPath { get { return Path.Combine(ExpansionPath, "main." + VersionCode + "." + Application.identifier + ".obb"); } }

	static string ExpansionPath { get { return Path.Combine(Application.persistentDataPath, "Android", "obb", Application.identifier); } }

	class Downloader : IGooglePlayObbDownloader
	{
		public string PublicKey { get; set; }
		public string GetExpansionFilePath() { return ExpansionPath; }
		public string GetMainOBBPath() { return File.Exists(MainObbPath) ? MainObbPath : null; }
		public void FetchOBB() { Debug.Log("[GooglePlayObbDownloader] Fetching the main OBB into " + MainObbPath); }
	}
}
