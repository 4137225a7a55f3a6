using I2.Loc;
using UnityEngine;

/// <summary>
/// Asks for a store review through native dialogs; the answers come back to OnDialogReturn by this
/// object's name.
/// </summary>
public class ReviewRequestExtras : MonoBehaviour
{
	private bool _isAskingIfPlayerLikesGame;

	/// <summary>
	/// With askIfPlayerLikesGame the player is first asked whether they like the game, and only a
	/// yes leads on to the review request.
	/// </summary>
	public void ShowReviewRequest(bool askIfPlayerLikesGame)
	{
		Debug.Log("[ReviewRequestExtras] ShowReviewRequest");

		_isAskingIfPlayerLikesGame = askIfPlayerLikesGame;
		NativeDialog.Instance.Show(new NativeDialog.Content
		{
			title = askIfPlayerLikesGame ? ScriptLocalization.DoYouLikeGameTitle : ScriptLocalization.ReviewRequestTitle,
			message = askIfPlayerLikesGame ? ScriptLocalization.DoYouLikeGameText : ScriptLocalization.ReviewRequestText,
			buttonTitle = askIfPlayerLikesGame ? ScriptLocalization.YesWord : ScriptLocalization.ReviewRequestRateButton,
			cancelButtonTitle = askIfPlayerLikesGame ? ScriptLocalization.NoWord : ScriptLocalization.ReviewRequestLaterButton
		}, gameObject.name);
	}

	public void OnDialogReturn(string buttonTitle)
	{
		if (_isAskingIfPlayerLikesGame)
		{
			if (buttonTitle == ScriptLocalization.YesWord)
				ShowReviewRequest(false);
			else
				_isAskingIfPlayerLikesGame = false;
		}
		else if (buttonTitle == ScriptLocalization.ReviewRequestRateButton)
		{
			Debug.Log("[ReviewRequestExtras] Opening the store page to rate the game.");
			Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
		}
	}
}
