using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic; 

/// <summary>
/// A clickable/selectable item, can be placed in a Searchable/SearchingScenario
/// </summary>
public class SearchingItem : MonoBehaviour, IPointerClickHandler 
{
    public int id;
    public string itemName;
    public string description;

    // The evidence/item that is treated as a game element and not handled by the regular EvidenceManager will set this flag to true
    [Tooltip("Flag to indicate that this evidence is not an actual piece of evidence to be used later.")]
    public bool isNotPersistentEvidence;

    // The object to be used when playing pickup animations of this evidence piece.
    [Tooltip("Object used in pickup animation")]
    public GameObject evidencePickupObject;
    // This Hides object hideObjectOnClick when clicked, see MeshObjectController
    public HideObjectOnClick hideObjectOnClick;

    public delegate void SearchDelegate(SearchingItem item);
    public event SearchDelegate OnClick; // An event to wrap our onclick functions

    /// <summary>
    /// False by default, so pointer clicks do nothing until it is set.
    /// </summary>
    public bool canBeCollected { get; set; }

    /// <summary>
    /// Handles the click event. Call the desired logic function if any has been passed.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
        // A null eventData collects regardless of canBeCollected, for calls made from code.
        if (eventData == null || canBeCollected)
        {
            if (OnClick != null)
            {
                OnClick(this);
            }

            // Runs whether or not any OnClick handler is subscribed.
            TutorialController.Instance.TriggerTutorial("EvidencePickedUp");

            // Analytics event for case 2 intro scenario
            if (id == 17)
            {
                AnalyticsController.Instance.CustomEvent(AnalyticsEvent.INTRO_AR_SYMBOL_COLLECTED, new Dictionary<string, object>());
            }

            // Hide Object OnPointerEvent
            if (hideObjectOnClick != null)
            {
                hideObjectOnClick.Hide();
            }
        }
    }
}
