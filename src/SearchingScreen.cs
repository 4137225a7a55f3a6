/*
 * Sets up an evidence search scene. In Awake it gathers every SearchingItem under this object, or
 * under ARKitScene including inactive ones, and fills each item's name and description from quest
 * fields. Items whose saved state is "success" are hidden, and every item's click is routed to
 * Item_OnClick. If no rotate camera is assigned, the UI is reparented under the GUI controller and
 * Awake stops there; otherwise a camera rig is instantiated based on gyroscope support. A click
 * marks the entry collected, sets an analytics bit, hides the item and raises OnClick.
 * StartARKitScene and DisableItemCollection switch collection on and off.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;

public class SearchingScreen : MonoBehaviour
{
    /// <summary>
    /// Items sorted in Awake; the position in this list gives the analytics bit in Item_OnClick and
    /// picks the item WaitCour moves. Exposed through items.
    /// </summary>
    private List<SearchingItem> _items;

    public Camera RotateCameraIOS;
    public Camera RotateCameraAndroid;
    public Camera RotateCamera;
    public Vector3 CameraPosition;
    public Canvas UICanvas;
    public Text InfoText;

    [Tooltip("Clickable objects that have to be enabled on scene start (not evidence).")]
    public ClickableObject[] InteractableObjects;

    [Header("ARKit")]
    public bool isARKitScene = false;
    public Camera ARKitCamera;
    public GameObject ARKitScene;
    public TimerAndClickCounter timerAndClickCounter;
    public SwitchEvidenceObject blueLight;
    public GameObject ipadNonAR;
    public GameObject defNonAr;
    public EvidenceSpotlight evdSpotlight;

    /// <summary>
    /// Cleared in Awake only when a non-ARKit scene has none of the three rotate cameras. ARKit
    /// scenes keep it true and always get a created camera.
    /// </summary>
    private bool _isARScene = true;
    private GameObject _createdCamera;
    /// <summary>
    /// Ids of every item found in Awake, as strings, so ResetItemCollectionStatus can clear each
    /// entry's saved state, including items that start hidden.
    /// </summary>
    private List<string> evidenceItemIds = new List<string>();

    public delegate void SearchingScreenDelegate(string itemName);

    public event SearchingScreenDelegate OnClick;

    void Awake()
    {
        #region check if NonAR scene

        if (!isARKitScene)
        {
            if (RotateCamera == null && RotateCameraAndroid == null && RotateCameraIOS == null)
                _isARScene = false;

            // use 2 different rigs for iPhone and iPad
            ipadNonAR.SetActive(IosUiSupport.Instance.IsDeviceTablet);
            defNonAr.SetActive(!IosUiSupport.Instance.IsDeviceTablet);
        }

        #endregion

        SearchingItem[] items;

        // include disabled objects
        if (ARKitScene == null)
            items = GetComponentsInChildren<SearchingItem>();
        else
            items = ARKitScene.GetComponentsInChildren<SearchingItem>(true);

        foreach (SearchingItem item in items)
        {
            // add evidence id
            string entry_id = item.id.ToString();
            evidenceItemIds.Add(entry_id);

            // if it is NonAR scene, they can be collected
            item.canBeCollected = !isARKitScene;

            item.description = DialogueLua.GetLocalizedQuestField(GameController.Instance.CasePrefix + "evidence", "Entry " + entry_id + " Description").AsString;
            item.itemName = DialogueLua.GetLocalizedQuestField(GameController.Instance.CasePrefix + "evidence", "Entry " + entry_id).AsString;

            // Collected items start inactive, so a found item does not appear again when the scene
            // is reloaded.
            var state = DialogueLua.GetQuestField(GameController.Instance.CasePrefix + "evidence", "Entry " + entry_id + " State").AsString;

            item.gameObject.SetActive(state != "success");

            // if onclick hidden evidence shown when scene starts, it has to be hidden
            if (!item.gameObject.activeSelf && item.hideObjectOnClick != null)
            {
                item.hideObjectOnClick.Hide();
            }

            item.OnClick += Item_OnClick;
        }
        // The sort key is id for active items and minus id for inactive ones. Active items come
        // first, highest id first, then inactive ones, lowest id first. For example, active ids 3
        // and 5 and inactive 2 sort as 5, 3, 2.
        _items = items.OrderByDescending(item => item.id * (item.gameObject.activeInHierarchy ? 1 : -1)).ToList();


        #region skip camera and move on if it is NonAR scene
        
        // if NonAR scene, return
        if (!_isARScene)
        {
            // move UI to screen
            RectTransform canvas_rect = transform.GetComponent<RectTransform>();
            // Passing false keeps the canvas's local layout values rather than its world position.
            canvas_rect.SetParent(GUIController.Instance.transform, false);

            return;
        }

        #endregion

        Camera createdCamera = null;

        // If gyro, don't show UI instructions
        if (SystemInfo.supportsGyroscope)
            createdCamera = Instantiate(RotateCameraAndroid);
        else
        {
            createdCamera = Instantiate(RotateCamera);
            InfoText.gameObject.SetActive(true);
            Debug.Log("RotateCamera");
        }

        #region switch between ARKit/non-ARKit scenes

        // Non-ARKit scenes place the new camera at CameraPosition and make it the canvas's world
        // camera.
        if (!isARKitScene)
        {
            createdCamera.transform.position = CameraPosition;
            UICanvas.worldCamera = createdCamera;
        }
        else
        {
            // happens in 2nd spa
            if (timerAndClickCounter != null)
                timerAndClickCounter.activeCamera = createdCamera;
        }

        #endregion

        // Kept so WaitCour can place an item relative to it and OnDestroy can remove it.
        _createdCamera = createdCamera.gameObject;

        if (!isARKitScene)
            StartCoroutine(WaitCour());
    }

    /// <summary>
    /// Called when the ARKit scene begins. It shows the evidence list, makes every item collectable
    /// and turns on the non-evidence clickable objects, then fires the "HogStarted" tutorial
    /// trigger.
    /// </summary>
    public void StartARKitScene()
    {
        GUIController.Instance.ShowEvidenceList(true);

        SearchingItem[] items;

        if (ARKitScene == null)
            items = GetComponentsInChildren<SearchingItem>();
        else
            items = ARKitScene.GetComponentsInChildren<SearchingItem>(true);

        foreach (SearchingItem item in items)
        {
            // change its status
            item.canBeCollected = true;
        }

        // make non-evidence interactable objects active
        for (int i = 0; i < InteractableObjects.Length; i++)
        {
            InteractableObjects[i].active = true;
        }

        TutorialController.Instance.TriggerTutorial("HogStarted");
    }

    /// <summary>
    /// Hides the list, stops every item from being collected and switches off the blue light if one
    /// is assigned. InteractableObjects are left as they are.
    /// </summary>
    public void DisableItemCollection()
    {
        // hide evidence list 
        GUIController.Instance.ShowEvidenceList(false);

        SearchingItem[] items;

        if (ARKitScene == null)
            items = GetComponentsInChildren<SearchingItem>();
        else
            items = ARKitScene.GetComponentsInChildren<SearchingItem>(true);

        //disable physical evidence
        foreach (SearchingItem item in items)
        {
            item.canBeCollected = false;
        }

        if (blueLight != null)
            blueLight.Switch(false);
    }

    void Start() {
        // In ARKit scenes the evidence list stays hidden until StartARKitScene shows it.
        if(isARKitScene) {
            GUIController.Instance.ShowEvidenceList(false);
        }
    }

    public void RestartScene()
    {

        GUIController.Instance.RestartScene();
    }

    /// <summary>
    /// Runs one second after Awake in non-ARKit scenes that have a camera. It takes the first item
    /// of the sorted list, which is the active item with the highest id if any item is active. It
    /// locks that item's vertical position and moves it 10 units up and 30 units forward from the
    /// camera.
    /// </summary>
    private IEnumerator WaitCour()
    {
        yield return new WaitForSeconds(1);

        var item = _items.FirstOrDefault();
		var itemRBody = item.GetComponent<Rigidbody>();
		if (itemRBody != null)
		{
			// freeze vertical position
            itemRBody.constraints = RigidbodyConstraints.FreezePositionY;
		}
		else
		{
			Debug.LogError("Rigidbody not found for 3D object: " + item.name);
		}

		item.transform.position = _createdCamera.transform.position + _createdCamera.transform.up * 10 + _createdCamera.transform.forward * 30;
    }

    /// <summary>
    /// Shared click handler for all items. The bit is the item's position in _items, so position 3
    /// sets bit value 8. An item not in the list sets no bit.
    /// </summary>
    public void Item_OnClick(SearchingItem item)
    {
        // analytics
        for (var i = 0; i < _items.Count; ++i)
        {
            if (item == _items[i])
            {
                EvidenceScreen.Analytics_EvidenceFlags |= (1 << (i));
                break;
            }
        }

        // non-persistent evidences should be collected endlessly
        if (!item.isNotPersistentEvidence)
        {
            // Persistent evidence is saved as collected, so Awake hides it the next time the scene
            // loads.
            DialogueLua.SetQuestField(GameController.Instance.CasePrefix + "evidence", "Entry " + item.id + " State", "success");
        }
        
        item.gameObject.SetActive(false);

        // Subscribers receive the localized name set in Awake.
        if(OnClick != null)
            OnClick(item.itemName);

		// In ARKit scenes the item's pickup object, if it has one, is passed to the spotlight.
		if (isARKitScene && item.evidencePickupObject != null)
		{
			evdSpotlight.SpotlightItem(item.evidencePickupObject);
		}
	}

    /// <summary>
	/// Resets the item collection status.
	/// </summary>
    public void ResetItemCollectionStatus() {
        // Sets each gathered entry's State to null, replacing a saved "success" value.
        for(int i = 0; i < evidenceItemIds.Count; i++){
            // if isNotPersistentEvidence not checked, its state is saved
            DialogueLua.SetQuestField(GameController.Instance.CasePrefix + "evidence", "Entry " + evidenceItemIds[i] + " State", null);
        }
    }

    /// <summary>
    /// Simulates a click on every item, including inactive ones under ARKitScene, by calling
    /// OnPointerClick with no event data.
    /// </summary>
    public void AutoClickOnAllItems() {
        SearchingItem[] items;

        if (ARKitScene == null)
            items = GetComponentsInChildren<SearchingItem>();
        else
            items = ARKitScene.GetComponentsInChildren<SearchingItem>(true);

        foreach (SearchingItem item in items)
        {
            item.OnPointerClick(null);
        }
    }

    public List<SearchingItem> items { get { return _items; } }

    /// <summary>
    /// Destroys only the camera that Awake instantiated; ARKit scenes and scenes without rotate
    /// cameras are skipped.
    /// </summary>
    void OnDestroy()
    {
        // ARkit
        if (_isARScene && !isARKitScene && _createdCamera != null)
            Destroy(_createdCamera.gameObject);
    }
}
