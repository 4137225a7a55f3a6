/// <summary>
/// Analytics events; the name is what is sent. The numbered groups must stay consecutive, since
/// callers add an index to the first one (TaskCompleted1 + id - 1, IntroPart1 + part - 1,
/// OpenAppStorePage1 + case - 1). Each group starts at its own hundred, so an index past the last
/// name is sent as a number instead of as another event's name.
/// </summary>
public enum AnalyticsEvent
{
	PathStart,
	PathStop,
	PathFinish,
	PathCancel,
	PathAbandon,
	PathTimeout,
	FailedWalkStart,
	OnPathEvent,
	OnBoosterEvent,
	OnEventWait,
	BoosterStart,
	BoosterRestart,
	BoosterBought,
	BoosterBoughtSucc,
	BoosterExpired,
	BoosterWalkingActivated,
	CaseNotAvailable,
	CaseSelectionStayTime,
	EvidenceSelected,
	ProfileSelected,
	NOTEBOOK_ITEM_OPENED,
	SHARING,
	SHARE_RESULT,
	MINIGAME_STARTED,
	MINIGAME_CANCELLED,
	MINIGAME_PLAYED,
	INTRO_AR_START,
	INTRO_AR_LIGHT_TAPPED,
	INTRO_AR_LIGHT_COLLECTED,
	INTRO_AR_SYMBOL_COLLECTED,
	HOG_FAILED_CHURCH,
	HOG_FAILED_MURDER,
	HOG_FAILED_KIP,
	HOG_FAILED_MORGUE,
	HOG_FAILED_CRIMESCENE,
	HOG_FAILED_OFFICE,

	TaskCompleted1 = 100,
	TaskCompleted2,
	TaskCompleted3,
	TaskCompleted4,
	TaskCompleted5,
	TaskCompleted6,
	TaskCompleted7,

	IntroPart1 = 200,
	IntroPart2,

	OpenAppStorePage1 = 300,
	OpenAppStorePage2,
	OpenAppStorePage3,
	OpenAppStorePage4
}
