/*
 * Drives the notebook UI: a SnapScrollRect of pages, to-do at 0, evidence at 1 and profiles at 2,
 * each filled by a NotebookScreenContent. Clicking an item calls showDetails, which fills a shared
 * detail panel in an item layout or a profile layout and wires its use button. That button raises
 * OnUseClicked with the item id and whether the profile page is showing. _scroll is set in Start,
 * or earlier by ScrollToScreen, and onClickUse reads it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using PixelCrushers.DialogueSystem;

public class Notebook : MonoBehaviour
{
	/// <summary>
	/// isAProfile is true when the scroll view is on page 2.
	/// </summary>
	public delegate void NotebookDelegate(int id, bool isAProfile);
	public event NotebookDelegate OnUseClicked;
	public RectTransform scrollContent;
	public RectTransform scrollRect;

	public NotebookScreenContent[] contentScreens;

	public Image _detailsBackground;
	public GameObject _detailsObjects;
	public Text _detailsTitle;
	public Image _detailsTitleBackgorund;
	public Text _detailsTextItem;
	public Text _detailsTextProfile;
	public Image _evidenceImage;
	public Image _profileImageParallax;
    public Image _profileImage;
	public Button _detailsUseButton;

	public Button _closeNotebookButton;

	/// <summary>
	/// Set only after a load with non-null contentScreens; ReloadContent does nothing until then.
	/// </summary>
	private bool contentLoaded = false;

	private SnapScrollRect _scroll = null;

	const float DETAILS_ANIMATION_TIME = 0.5f;

	public void LoadContent(){
		if (contentScreens != null) {
			foreach (NotebookScreenContent contentScreen in contentScreens) {
				contentScreen.LoadContent ();
			}

			contentLoaded = true;
		}
	}

	public void ReloadContent()
	{
		if ( contentLoaded )
		{
			LoadContent();
		}
	}

	/// <summary>
	/// Items and profiles share one panel, so each branch sets every widget it uses and hides the
	/// others.
	/// </summary>
	public void showDetails(NotebookScreenItem nsItem){
		_detailsObjects.gameObject.SetActive (true);
		
		AnalyticsController.Instance.CustomEvent(AnalyticsEvent.NOTEBOOK_ITEM_OPENED, new Dictionary<string, object>
		{
			{"item_name", nsItem.itemName}
		});

		if ( nsItem.type != NotebookItemTypes.PROFILE )
		{
			_detailsTitle.text = nsItem.shortDescription;
			_detailsTitle.alignment = TextAnchor.MiddleLeft;
			if (_detailsTitleBackgorund != null)
			{
				_detailsTitleBackgorund.gameObject.SetActive ( false );
			}
			if ( _detailsBackground != null )
			{
				_detailsBackground.color = Color.white;
			}

			_detailsTextItem.text = nsItem.description;
			_detailsTextProfile.gameObject.SetActive ( false );
			_detailsTextItem.gameObject.SetActive ( true );

			_evidenceImage.sprite = nsItem.iconItem.sprite;
			_evidenceImage.gameObject.SetActive ( true );
			_profileImage.gameObject.SetActive ( false );
			_profileImageParallax.gameObject.SetActive ( false );

			// This tutorial fires only in interrogation mode.
			if ( GUIController.Instance.IsInterrogationModeOn() )
			{
				TutorialController.Instance.TriggerTutorial( "EvidenceItemOpened" );
			}
		}
		else
		{
			_detailsTitle.text = nsItem.displayName;
			_detailsTitle.alignment = TextAnchor.MiddleCenter;
			if ( _detailsTitleBackgorund != null )
			{
				_detailsTitleBackgorund.color = nsItem.statusBar.color;
				_detailsTitleBackgorund.gameObject.SetActive(true);
			}
			if ( _detailsBackground != null )
			{
				_detailsBackground.color = Color.black;
			}
			_detailsTextProfile.text = nsItem.description;
			_detailsTextItem.gameObject.SetActive ( false );
			_detailsTextProfile.gameObject.SetActive ( true );

			Sprite mainSprite, parallaxSprite;
			SceneController.Instance.LoadAndCreateSceneImageSprites(nsItem.picture, out mainSprite, out parallaxSprite, false);

			// When no main sprite loads, the profile image keeps its previous sprite and
			// visibility.
			if ( mainSprite != null )
			{
				_profileImage.sprite = mainSprite;
				_profileImage.gameObject.SetActive ( true );
			}

			if ( parallaxSprite != null )
			{
				_profileImageParallax.sprite = parallaxSprite;
				_profileImageParallax.gameObject.SetActive ( true );
			}
			else
			{
				_profileImageParallax.gameObject.SetActive ( false );
			}

			_evidenceImage.gameObject.SetActive ( false );
		}

		// Old listeners are removed so the button only acts on the item shown last.
		_detailsUseButton.onClick.RemoveAllListeners();
		_detailsUseButton.onClick.AddListener ( () => 
		{
			onClickUse(nsItem.id);
		});
	}

	void onClickUse(int id)
	{
		// With no subscriber, the click does nothing and the panel stays open.
		if ( OnUseClicked != null )
		{
			OnUseClicked( id, _scroll.PageIndex == 2);
			_detailsObjects.SetActive(false);
			_closeNotebookButton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Fetches the scroll itself because it may be called before Start; unknown names do nothing.
	/// </summary>
	public void ScrollToScreen(string noteScreen)
	{
		if ( _scroll == null )
		{
			_scroll = scrollRect.gameObject.GetComponent<SnapScrollRect>();
		}

		if ( noteScreen == "ToDoList" )
		{
			_scroll.gotoItem( 0 );
		}
		else if ( noteScreen == "EvidenceList" )
		{
			_scroll.gotoItem( 1 );
		}
		else if ( noteScreen == "ProfileList" )
		{
			_scroll.gotoItem( 2 );
		}
	}

	public void Start()
	{
		_detailsObjects.gameObject.SetActive( false );

		_scroll = scrollRect.gameObject.GetComponent<SnapScrollRect>();

		// Page-centred events from the scroll drive the page tutorials.
		_scroll.OnItemCentered += new System.Action<int>( OnSpecificWindowOpened );
	}

	/// <summary>
	/// Clears any active tutorials, then triggers one for pages 0 and 1; page 2 and others trigger
	/// none.
	/// </summary>
	private void OnSpecificWindowOpened( int id )
	{
		TutorialController.Instance.ClearActiveTutorials();
		switch ( id )
		{
			case 0:
				TutorialController.Instance.TriggerTutorial( "TaskNotepadOpened" );
            break;
			case 1:
				TutorialController.Instance.TriggerTutorial( "EvidenceListOpened" );
            break;
			case 2:
            break;
			default:
            break;
		}
	}
}
