/*
 * MonoBehaviour whose Refresh reads the premium unlock flag from IAPController.
 */
using UnityEngine;

public class PremiumContentListener : MonoBehaviour {

	void Awake()
	{
	}

	public void Refresh()
	{
		if(IAPController.Instance.IsPremiumUnlocked == true)
		{
		}
	}
}
