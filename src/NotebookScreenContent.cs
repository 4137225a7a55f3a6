/*
 * Builds one notebook column's buttons from Dialogue System data: quest entries for any screenType
 * but "actors", and case actors for "actors". The itemPrefab button itself is used as the first
 * live item, and the rest are clones parented under this object. LoadContent destroys the previous
 * clones and rebuilds them; updateFields then sets each button's visibility, and OnEnable runs it
 * again when the column reappears.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;
using UnityEngine.UI;

public class NotebookScreenContent : MonoBehaviour {
	/*
	 * String with all the column key of the notebook screen e.g. "todo"
	 */
	public string screenType;
	/// <summary>
	/// Serves as the template and also as the first item, so it is never destroyed.
	/// </summary>
	public Button itemPrefab;

	/// <summary>
	/// Indexed like the entries or actors; actors without a Key leave a null slot.
	/// </summary>
	private Button[] allItems;

	public void LoadContent()
	{
		if(allItems != null)
		{
			for (int i = 0; i < allItems.Length; i++) {
				if(allItems[i] != null && allItems[i] != itemPrefab){
					GameObject.Destroy (allItems [i].gameObject);
				}
			}
			allItems = null;
		}

		if (screenType != "actors") {
			// Entries are 1-based: index 0 reads "Entry 1", "Entry 1 State", "Entry 1 Description"
			// and "Entry 1 Picture".
			string quest = GameController.Instance.CasePrefix + screenType;
			int count = DialogueLua.GetQuestField (quest, "Entry Count").AsInt;
			allItems = new Button[ count ];
			for ( int i = 0; i < count; i++ )
			{
				string state = DialogueLua.GetQuestField (quest, "Entry " + ( i + 1 ).ToString() + " State").AsString;
				string description = DialogueLua.GetLocalizedQuestField (quest, "Entry " + ( i+1).ToString() + "").AsString;
				
				NotebookScreenItem nsItem = null;
				if (i == 0) {
					nsItem = itemPrefab.gameObject.GetComponent<NotebookScreenItem> ();
					allItems [i] = itemPrefab;
				} else {
					Button instance = GameObject.Instantiate (itemPrefab);
					nsItem = instance.gameObject.GetComponent<NotebookScreenItem> ();
					instance.gameObject.transform.SetParent (this.gameObject.transform, false);
					allItems [i] = instance;
				}
				
				nsItem.id = i + 1;
				nsItem.shortDescription = DialogueLua.GetLocalizedQuestField (quest, "Entry " + ( i+1).ToString() + "").AsString;
				nsItem.description = DialogueLua.GetLocalizedQuestField (quest, "Entry " + (i + 1).ToString () + " Description").AsString;
				nsItem.icon = DialogueLua.GetQuestField (quest, "Entry " + ( i+1).ToString() + " Picture").AsString;

				// To-do entries show their text, show the icon only when the state is "success",
				// and stretch the icon to the text's preferred width.
				if ( quest == GameController.Instance.CasePrefix + "todo" )
				{
					nsItem.textItem.text = description;
					nsItem.iconItem.gameObject.SetActive (state == "success");
					RectTransform iconTransform = nsItem.iconItem.GetComponent<RectTransform> ();

					iconTransform.sizeDelta = new Vector2 (nsItem.textItem.preferredWidth, iconTransform.sizeDelta.y);
				}
				else
				{
					// Other columns load the picture from the case's "evidence/" folder; if
					// nothing loads, the sprite is left unchanged.
					Texture2D texture = Resources.Load(GameController.Instance.CaseResourcesPath+"evidence/"+nsItem.icon) as Texture2D;
					if(texture != null)
					{
						// The sprite spans the whole texture with its pivot at the bottom-left
						// corner.
						nsItem.iconItem.sprite = Sprite.Create(texture, new Rect(0,0,texture.width, texture.height), Vector2.zero);
					}
				}
			}
		} else {
			int count = GameController.Instance.CaseDB.actors.Count;
            allItems = new Button[count];
			// A flag is used rather than i == 0 because the first actors may have no Key and be
			// skipped.
			bool hasInstantiated = false;
            for (int i = 0; i < count; i++)
            {
				string actorName = GameController.Instance.CaseDB.actors[i].Name;
                string key = DialogueLua.GetActorField(actorName, "Key").AsString;
				
				if(key == string.Empty)
				{
					allItems[i] = null;
				}
				else
				{
                	string displayName = DialogueLua.GetLocalizedActorField (actorName, "Name").AsString; // for displaying
                	string shortName = DialogueLua.GetLocalizedActorField (actorName, "short").AsString; // for showing the exact profile in list
                	string description = DialogueLua.GetLocalizedActorField (actorName, "Description").AsString; // for details
                	string pictures = DialogueLua.GetActorField (actorName, "Pictures").AsString; // for details
				
                	NotebookScreenItem nsItem = null;
                	if (!hasInstantiated) {
						hasInstantiated = true;
                	    nsItem = itemPrefab.gameObject.GetComponent<NotebookScreenItem> ();
                	    allItems [i] = itemPrefab;
                	} else {
                	    Button instance = GameObject.Instantiate (itemPrefab);
                	    nsItem = instance.gameObject.GetComponent<NotebookScreenItem> ();
                	    instance.gameObject.transform.SetParent (this.gameObject.transform, false);
                	    allItems [i] = instance;
                	}
				
                	// The id is the case database actor id, not the list index.
                	nsItem.id = GameController.Instance.CaseDB.actors[i].id;
					nsItem.itemName = actorName;
                	nsItem.displayName = displayName;
                	nsItem.description = description;
                	nsItem.picture = pictures;
					nsItem.textItem.text = displayName;
					nsItem.secondTextItem.text = shortName;
					nsItem.key = key;
					// Clearing the cached icon makes UpdateStatusForActor load the picture for the
					// new key.
					nsItem.icon = null;
				
                	UpdateStatusForActor(nsItem);
            	}
			}
		}
			
		updateFields ();
	}

	/// <summary>
	/// Colours the status bar from the Lua variable "&lt;key&gt;_Favour": 0 gives a fully
	/// transparent colour, and -1, 1, below -1 and above 1 each give their own opaque colour.
	/// </summary>
	private void UpdateStatusForActor( NotebookScreenItem actorItem )
	{
		int favour = DialogueLua.GetVariable( actorItem.key + "_Favour" ).AsInt;
		
		Color colorToUse = favour == 0 ? new Color(0,0,0,0) : favour == -1 ? new Color(255f/255f, 167f/255f, 38f/255f, 1) : 
			favour == 1 ? new Color(174f/255f,213f/255f,129f/255f, 1) : favour < -1 ? new Color(211f/255f,47f/255f,47f/255f, 1) :
			new Color(85f/255f,139f/255f,47f/255f, 1);
		

		actorItem.statusBar.color = colorToUse;

		string icon = actorItem.key;
		
		// The picture is reloaded only when the key differs from the icon already loaded.
		if (icon == actorItem.icon)
			return;

		{
			Texture2D texture = Resources.Load(GameController.Instance.CaseResourcesPath+"profiles/"+icon) as Texture2D;
			if(texture == null && icon != actorItem.key)
			{
				Debug.LogWarning("[NotebookScreenContent] Not found icon expression image for profile "+icon);
				icon = actorItem.key;
				texture = Resources.Load(GameController.Instance.CaseResourcesPath+"profiles/"+icon) as Texture2D;
			}
			
			// On the first load icon is null, so a missing texture is skipped without an error.
			if(texture != null)
			{
				actorItem.iconItem.sprite = Sprite.Create(texture, new Rect(0,0,texture.width, texture.height), Vector2.zero);
			}
			else if(actorItem.icon != null)
			{
				Debug.LogError("[NotebookScreenContent] Not found icon image for profile "+icon);
			}

			// Records the loaded name so later calls skip the reload.
			actorItem.icon = icon;
		}
	}

	/// <summary>
	/// Refreshes visibility when the column is shown again; skipped before the first load.
	/// </summary>
	void OnEnable()
	{
		if( allItems != null )
        	updateFields ();
	}

	/// <summary>
	/// Quest items show when their state is "active" or "success". Actor items show only when the
	/// actor's "known" field is true, and their status is refreshed then. Null slots are skipped.
	/// </summary>
	void updateFields(){
		for (int i = 0; i < allItems.Length; i++) {
			if(allItems[i] == null)
				continue;

			if (screenType != "actors") {
				string quest = GameController.Instance.CasePrefix + screenType;
				string state = DialogueLua.GetQuestField (quest, "Entry " + ( i + 1).ToString() + " State").AsString;
				allItems[i].gameObject.SetActive (state == "active" || state == "success");

				if (quest == GameController.Instance.CasePrefix + "todo" ) {
					allItems [i].GetComponent<NotebookScreenItem> ().iconItem.gameObject.SetActive (state == "success");
				}
            } else {
				NotebookScreenItem actorItem = allItems[i].GetComponent<NotebookScreenItem>();
				bool known = DialogueLua.GetActorField( actorItem.itemName, "known" ).AsBool;
				if (known)
				{
					actorItem.gameObject.SetActive(true);
					UpdateStatusForActor( actorItem );
				}
                else
				{
					actorItem.gameObject.SetActive(false);
				}
            }
		}
	}
}
