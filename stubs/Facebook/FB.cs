// Stand-in for the Facebook SDK (Facebook.Unity): sign-in and sharing answer cancelled unless a test's own call sets the next share to succeed.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string RawResult { get; }
		IDictionary<string, object> ResultDictionary { get; }
		bool Cancelled { get; }
		string Error { get; }
	}
	public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
	public interface IShareResult : IResult { string PostId { get; } }

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; private set; }
	}

	class FBResult : ILoginResult, IShareResult
	{
		public string RawResult { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public bool Cancelled { get; private set; }
		/// <summary>
		/// Always null, because no call in this stub fails; the Facebook SDK puts the failure
		/// message here.
		/// </summary>
		public string Error { get { return null; } }
		public string PostId { get; private set; }
		public AccessToken AccessToken { get { return null; } }
		public FBResult(string postId)
		{
			PostId = postId;
			Cancelled = postId == null;
			ResultDictionary = Cancelled ? new Dictionary<string, object> { { "cancelled", true } } : new Dictionary<string, object> { { "postId", postId } };
			RawResult = Cancelled ? "{\"cancelled\":true}" : "{\"postId\":\"" + postId + "\"}";
		}
	}

	public static class FB
	{
		static bool _succeedNextShare;
		static FB() { UnityEngine.Host.OnReset += () => { _succeedNextShare = false; IsInitialized = false; }; }

		public static bool IsInitialized { get; private set; }
		/// <summary>
		/// Always false here, because nothing ever sets CurrentAccessToken, which the SDK fills
		/// after a successful login.
		/// </summary>
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		// Only tests call this: the next ShareLink is posted and answers a post id.
		public static void SucceedNextShare() { _succeedNextShare = true; }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			UnityEngine.Debug.Log("[FB] Initialized");
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp()
		{
			if (!IsInitialized)
				UnityEngine.Debug.LogWarning("[FB] ActivateApp before Init");
			else
				UnityEngine.Debug.Log("[FB] App activated");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			UnityEngine.Debug.Log("[FB] Log in asked for " + (permissions == null ? "" : string.Join(", ", permissions)) + ": cancelled");
			if (callback != null)
				callback(new FBResult(null));
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			string postId = _succeedNextShare ? DateTime.Now.Ticks.ToString() : null;
			_succeedNextShare = false;
			UnityEngine.Debug.Log("[FB] Share " + contentURL + " \"" + contentTitle + "\" \"" + contentDescription + "\" " + photoURL + ": " + (postId == null ? "cancelled" : "posted " + postId));
			if (callback != null)
				callback(new FBResult(postId));
		}
	}
}
