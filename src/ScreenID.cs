/// <summary>
/// The screens GUIController moves between; StartScreen is the first.
/// </summary>
public enum ScreenID
{
	StartScreen,
	Map,
	PlayerName,
	Profile,
	CaseReport,
	CaseSelection,
	Notebook,
	DialogueScene,
	Evidence
}
