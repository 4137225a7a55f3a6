// Stand-in for Unity's Canvas (UnityEngine): the UI root the scripts read.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		public Camera worldCamera;
		public int sortingOrder;
		public bool overrideSorting;
	}
}

namespace UnityEngine.UI
{
}
