/*
 * Lazy singleton that forwards notification requests to static methods of an Android Java plugin
 * class.
 */
using System;
using PixelCrushers.DialogueSystem;
using UnityEngine;

public class Notification
{
	private AndroidJavaClass _androidClass;

	public static Notification Instance
    {
        get
        {
            if (_s_instance != null)
                return _s_instance;
            
            _s_instance = new Notification();
            return _s_instance;
        }
    }
    
    /// <summary>
    /// The constructor is private, so only Instance creates the object; the Java class is bound on
    /// first access.
    /// </summary>
    private Notification()
    {
	    _androidClass = new AndroidJavaClass("com.jallelio.androidplugins.NotificationPlugin");
    }

	/// <summary>
	/// Passes title and text to the plugin's static "TriggerNotification"; only the text is logged.
	/// </summary>
	public void TriggerNotification (string title, string text)
	{
		Debug.Log ("[Notification] Trigger Notification: " + text);
		_androidClass.CallStatic ("TriggerNotification", title, text);
	}
	
	public void ScheduleNotification (string title, string text, DateTime triggerDateTime)
	{
		Debug.Log ("[Notification] Schedule Notification: " + text + triggerDateTime.ToShortTimeString());
	}
	
	/// <summary>
	/// Calls the plugin's static "CancelNotification" with no arguments.
	/// </summary>
	public void CancelNotification ()
	{
		_androidClass.CallStatic ("CancelNotification");
	}
	
	public void ClearNotifications ()
	{
		_androidClass.CallStatic ("CancelNotification");
	}
	
	/// <summary>
	/// Null until Instance is first read.
	/// </summary>
	private static Notification _s_instance = null;
}
