/*
 * Sets a Text's string and moves it: a string found in stringsToOffset takes the matching entry of
 * offsets as local x and y, and any other string gets back the position saved in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class OffsetCharacter : MonoBehaviour {

	public List<string> stringsToOffset = new List<string>();
	/// <summary>
	/// Indexed like stringsToOffset.
	/// </summary>
	public Vector2[] offsets;

	Text text;

	RectTransform rTransf;

	Vector2 defOffset;

	// Use this for initialization
	void Awake () {
		text = GetComponent<Text>();
		rTransf = GetComponent<RectTransform>();

		defOffset.x = rTransf.localPosition.x;
		defOffset.y = rTransf.localPosition.y;
	}

	public void SetText(string value)
	{
		int idx = stringsToOffset.IndexOf(value);
		if(idx!= -1)
		{
			rTransf.localPosition = new Vector3(offsets[idx].x, offsets[idx].y, rTransf.localPosition.z);
		}else
		{
			rTransf.localPosition = new Vector3(defOffset.x, defOffset.y, rTransf.localPosition.z);
		}

		text.text = value;
	}
}
