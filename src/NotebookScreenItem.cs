/*
 * Data holder on each notebook button; NotebookScreenContent fills it and Notebook.showDetails
 * reads it, with type choosing the item or profile layout.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;
using UnityEngine.UI;

public enum NotebookItemTypes {
	TODO,
	ITEM,
	PROFILE,
	LOCATION
}

public class NotebookScreenItem : MonoBehaviour {
	public Text textItem;
	public Text secondTextItem;
	public Image iconItem;
	public RawImage statusBar;
	public int id;
	public string shortDescription;
	public string description;
	public string itemName;
	public string displayName;
	/// <summary>
	/// For actors, the name of the picture last loaded.
	/// </summary>
	public string icon;
	public string key;
	public string picture;

	public NotebookItemTypes type = NotebookItemTypes.TODO;
}
