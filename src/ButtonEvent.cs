using UnityEngine.Events;

/// <summary>
/// The concrete subclass lets Unity serialise an int event for the Inspector.
/// </summary>
[System.Serializable]   // For visibility in Inspector
public class ButtonEvent : UnityEvent<int>
{
}
