using UnityEngine;

public class DatabaseEventCatcher : MonoBehaviour
{
    /// <summary>
    /// Triggers the tutorial shown when the interrogation tool has been opened.
    /// </summary>
    public void AlternatePathTutorialPrompt ()
    {
        // Tutorial key string; it must match the key the tutorial controller knows.
        TutorialController.Instance.TriggerTutorial("InterrogationOpened");
    }
}
