using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GUIController's hidden-object screen: loads the case's hidden-object prefab (2D or AR), lists the
/// items to find and, once all are found, ends the round and goes on to the next conversation.
/// </summary>
public class EvidenceScreen : MonoBehaviour
{
	[SerializeField]
	private GameObject _searchList;              // panel holding the list of items
	[SerializeField]
	private SearchingItemInList _listItemTemplate; // row copied for each item
	[SerializeField]
	private float _delayBeforeNextConversation = 1f;

	/// <summary>
	/// Bit i is set when the i-th item of the scene's list was found; cleared when a scene is loaded
	/// anew (not on a restart).
	/// </summary>
	public static int Analytics_EvidenceFlags;

	private int _nextConversationId = -1;
	private string _prefabName;
	private bool _only2D;
	private GameObject _sceneInstance;
	private SearchingScreen _searchingScreen;
	private List<SearchingItemInList> _listItems = new List<SearchingItemInList>();
	private bool _allFound;

	public bool IsOnEvidenceScreen
	{
		get { return gameObject.activeInHierarchy; }
	}

	/// <summary>
	/// The prefab is Resources/CaseN/hog/prefabName for 2D and Resources/CaseN/hog/prefabNameAR for
	/// AR.
	/// </summary>
	public void LoadAndShowEvidenceScreen(int nextConversationId, string prefabName, bool only2D, bool isRestart)
	{
		Debug.Log("[EvidenceScreen] LoadAndShowEvidenceScreen: " + prefabName + " 2D: " + only2D + " restart: " + isRestart);

		_nextConversationId = nextConversationId;
		_prefabName = prefabName;
		_only2D = only2D;
		_allFound = false;
		if (!isRestart)
			Analytics_EvidenceFlags = 0;

		ClearScene();
		gameObject.SetActive(true);

		string path = GameController.Instance.CaseResourcesPath + "hog/" + prefabName + (only2D ? string.Empty : "AR");
		GameObject prefab = Resources.Load<GameObject>(path);
		if (prefab == null)
		{
			Debug.LogError("[EvidenceScreen] Hidden-object prefab not found: " + path);
			GameController.Instance.GoToConversation(nextConversationId, -1f);
			return;
		}

		_sceneInstance = Instantiate(prefab);
		// A 2D scene moves its own canvas under the GUI when it wakes, so it may no longer be a child.
		_searchingScreen = _sceneInstance.GetComponentInChildren<SearchingScreen>(true);
		if (_searchingScreen == null)
			_searchingScreen = FindObjectOfType<SearchingScreen>();

		_searchingScreen.OnClick += OnItemFound;
		FillSearchList();
		showSearchList(true);
	}

	public void RestartTheScene()
	{
		LoadAndShowEvidenceScreen(_nextConversationId, _prefabName, _only2D, true);
	}

	public void showSearchList(bool show)
	{
		_searchList.SetActive(show);
	}

	private void FillSearchList()
	{
		_listItemTemplate.gameObject.SetActive(false);

		// Items found in an earlier visit are inactive and start checked.
		foreach (SearchingItem item in _searchingScreen.items)
		{
			SearchingItemInList listItem = Instantiate(_listItemTemplate, _listItemTemplate.transform.parent);
			listItem.text = item.itemName;
			listItem.check = !item.gameObject.activeSelf;
			listItem.gameObject.SetActive(true);
			_listItems.Add(listItem);
		}

		CheckAllFound();
	}

	private void OnItemFound(string itemName)
	{
		SearchingItemInList listItem = _listItems.Find(li => !li.check && li.txt.text == itemName);
		if (listItem != null)
			listItem.check = true;

		CheckAllFound();
	}

	private void CheckAllFound()
	{
		if (_allFound || !_listItems.TrueForAll(li => li.check))
			return;

		Debug.Log("[EvidenceScreen] All items found, next conversation: " + _nextConversationId);
		_allFound = true;
		// The finding tap ends the round, so it does not also spend the last tap.
		if (_searchingScreen.timerAndClickCounter != null)
			_searchingScreen.timerAndClickCounter.Stop();
		GameController.Instance.GoToConversation(_nextConversationId, _delayBeforeNextConversation);
	}

	private void ClearScene()
	{
		if (_searchingScreen != null)
		{
			_searchingScreen.OnClick -= OnItemFound;
			Destroy(_searchingScreen.gameObject);
		}
		if (_sceneInstance != null)
			Destroy(_sceneInstance);

		_searchingScreen = null;
		_sceneInstance = null;

		foreach (SearchingItemInList listItem in _listItems)
			Destroy(listItem.gameObject);
		_listItems.Clear();
	}

	void OnDisable()
	{
		ClearScene();
	}
}
