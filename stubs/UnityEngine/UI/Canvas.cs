// Stand-in for Unity's Canvas (UnityEngine): the UI root the scripts read.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay }

	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
		public Camera worldCamera;
		public int sortingOrder;
		public bool overrideSorting;
		public float scaleFactor = 1;
	}
}

namespace UnityEngine.UI
{
}
