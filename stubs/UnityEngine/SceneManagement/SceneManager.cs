// Stand-in for Unity's engine: SceneManager (scenes are registered in code by the host) and AsyncOperation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; private set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public event Action<AsyncOperation> completed;

		internal void Complete()
		{
			isDone = true;
			progress = 1f;
			completed?.Invoke(this);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		public string name { get; internal set; }
		public bool isLoaded { get; internal set; }
	}

	public static class SceneManager
	{
		static string _active = "";
		static readonly List<string> _loaded = new List<string>();
		static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> _pending = new List<(string, LoadSceneMode, AsyncOperation)>();

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (!Host.HasScene(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			var op = new AsyncOperation();
			_pending.Add((sceneName, mode, op));
			return op;
		}

		// At the start of a frame: pending loads are built (held at 0.9 while allowSceneActivation is false).
		internal static void ProcessPending()
		{
			foreach (var p in _pending.ToArray())
			{
				if (!p.op.allowSceneActivation) { p.op.progress = 0.9f; continue; }
				_pending.Remove(p);
				Host.LoadScene(p.name, p.mode == LoadSceneMode.Additive);
				p.op.Complete();
			}
		}

		internal static void OnBuilt(string name, bool additive)
		{
			if (!additive) { _loaded.Clear(); _active = name; }
			else if (_active == "") _active = name;
			if (!_loaded.Contains(name)) _loaded.Add(name);
		}

		internal static void RaiseLoaded(string name, bool additive)
		{
			try { sceneLoaded?.Invoke(new Scene { name = name, isLoaded = true }, additive ? LoadSceneMode.Additive : LoadSceneMode.Single); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static void ResetState() { _active = ""; _loaded.Clear(); _pending.Clear(); }
	}
}
