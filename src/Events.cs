/// <summary>
/// Tutorial triggers; TutorialController compares their names with the strings passed to
/// TriggerTutorial.
/// </summary>
public enum Events
{
	MapOpened,
	ProfileScreenOpened,
	TaskNotepadOpened,
	FirstTaskActivated,
	TaskCompleted,
	WalkingActivated,
	WalkingSelected,
	TimeActivated,
	EncounterActivated,
	OnRideBoosterActivated,
	InfiniteBoosterActivated,
	WalkingBoosterActivated,
	InterrogationOpened,
	EvidenceListOpened,
	EvidenceItemOpened,
	EvidencePickedUp,
	HogStarted,
	HogLightPickedUp,
	FakeClueTapped
}
