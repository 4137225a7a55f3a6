using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's profile: rank name and one star per rank.
/// </summary>
public class ProfileScreen : MonoBehaviour
{
	[SerializeField]
	private Text _rankLabelText;
	[SerializeField]
	private Image[] _rankStarImages = new Image[0];

	/// <summary>
	/// Shows the rank name in the label and the first rank stars; returns the rank.
	/// </summary>
	public static int UpdateRankLabelAndStars(Text rankLabel, Image[] rankStars)
	{
		int rank = RankManager.Instance.CurrentRankNumber();
		rankLabel.text = RankManager.Instance.GetCurrentRankName();

		for (int i = 0; i < rankStars.Length; ++i)
			rankStars[i].enabled = i < rank;

		return rank;
	}

	void OnEnable()
	{
		UpdateRankLabelAndStars(_rankLabelText, _rankStarImages);
	}
}
