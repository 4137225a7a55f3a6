/*
 * Each frame, sets this RectTransform's height to _target's height plus both paddings, keeping its
 * width.
 */
using UnityEngine;

public class StretchToFitChild : MonoBehaviour
{
	[SerializeField]
	private RectTransform 	_target;

	public  float TopPadding;
	public 	 float BottomPadding;

	private RectTransform	owner;

	private void Awake( )
	{
		owner = GetComponent<RectTransform>();
	}

	private void Update( )
	{
		var height = _target.sizeDelta.y;

		// E.g. a target height of 200 with paddings 10 and 20 gives 230.
		owner.sizeDelta = new Vector2( owner.sizeDelta.x, height + TopPadding + BottomPadding );
	}
}
