using PixelCrushers.DialogueSystem;

/// <summary>
/// Player rank from the steps of all games: one rank per nOfStepsPerRankStar steps (Lua, 10000 when
/// unset), starting at 1 and at most 10. With 10000, 25,400 steps give rank 3.
/// </summary>
public class RankManager
{
	public const int MAX_RANK = 10;

	static RankManager _s_instance;

	public static RankManager Instance
	{
		get
		{
			if (_s_instance == null)
				_s_instance = new RankManager();
			return _s_instance;
		}
	}

	public int CurrentRankNumber()
	{
		int stepsPerRankStar = DialogueLua.GetVariable("nOfStepsPerRankStar").AsInt;
		if (stepsPerRankStar <= 0)
			stepsPerRankStar = 10000;

		int rank = GameController.Instance.TotalGameSteps / stepsPerRankStar + 1;
		return rank > MAX_RANK ? MAX_RANK : rank;
	}

	/// <summary>
	/// Rank 1 is named by the term rankLabel0, rank 10 by rankLabel9.
	/// </summary>
	public string GetCurrentRankName()
	{
		return I2.Loc.ScriptLocalization.Get("rankLabel" + (CurrentRankNumber() - 1));
	}
}
