/*
 * Either hides the listed renderers and reports a collection, or deactivates their objects without
 * reporting anything.
 */
using UnityEngine;

public class HideObjectOnClick : MonoBehaviour
{
        public Renderer[] objectsToHide;

        public SwitchEvidenceObject evidenceSwith;

        public void Hide()
        {
                for (int i = 0; i < objectsToHide.Length; i++)
                {
                        if (objectsToHide[i] != null)
                        {
                                // Only the renderer is turned off; the object, its colliders and
                                // its scripts stay active.
                                objectsToHide[i].enabled = false;
                        }
                }

                // Runs after the loop even if every entry was null.
                evidenceSwith.OnObjectCollected();
        }

        public void DisableGOs()
        {
                for (int i = 0; i < objectsToHide.Length; i++)
                        if (objectsToHide[i] != null)
                                objectsToHide[i].gameObject.SetActive(false);
        }
}
