/*
 * Sends fixed AR intro events through the analytics singleton. Each starts with an empty parameter
 * dictionary that the controller fills with standard parameters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class HogEventLog : MonoBehaviour {

	public void OnStartPressed(){
		AnalyticsController.Instance.CustomEvent(AnalyticsEvent.INTRO_AR_START, new Dictionary<string, object>());
	}

	public void BlueLightCollected(){
		AnalyticsController.Instance.CustomEvent(AnalyticsEvent.INTRO_AR_LIGHT_COLLECTED, new Dictionary<string, object>());
	}

	public void LightButtonTapped(){
		AnalyticsController.Instance.CustomEvent(AnalyticsEvent.INTRO_AR_LIGHT_TAPPED, new Dictionary<string, object>());
	}
}
