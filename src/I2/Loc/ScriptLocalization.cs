/*
 * Gives code named access to localized strings. Get forwards a term and its options to
 * LocalizationManager.GetTranslation, then turns each literal backslash-n pair in the result into
 * a real line break. Each property below passes one fixed term key to Get and leaves every other
 * option at its default. Nothing is cached here, so every property read performs a fresh lookup
 * through LocalizationManager.
 */
namespace I2.Loc
{
	/// <summary>
	/// Holds no state of its own: every result comes from LocalizationManager, and the static class
	/// is used without creating an instance.
	/// </summary>
	public static class ScriptLocalization
	{
		/// <summary>
		/// Term is the key looked up, and the other parameters are passed through unchanged. Their
		/// defaults are what every property below uses: FixForRTL true, maxLineLengthForRTL 0,
		/// ignoreRTLnumbers true, applyParameters false, localParametersRoot null and
		/// overrideLanguage null. To change any of them, such as turning applyParameters on or
		/// naming a language, call Get directly instead of a property.
		/// </summary>
		public static string Get(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters=false, UnityEngine.GameObject localParametersRoot=null, string overrideLanguage=null)	
		{
			string translation = LocalizationManager.GetTranslation(Term, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters, localParametersRoot, overrideLanguage);
			// The null check keeps a null result from throwing on Replace, and null is returned
			// unchanged. The pattern is the two characters backslash and n, not a newline. For
			// example, the 4-character text A, backslash, n, B becomes A, line break, B, which is
			// 3 characters. Text that already holds real line breaks passes through untouched.
			if (translation!=null) translation = translation.Replace("\\n", "\n");

			// Callers receive either null or the converted text; an empty translation stays empty,
			// since Replace on an empty string returns an empty string.
			return translation;
		}

		#region Auto-generated Terms

		/// <summary>
		/// Each property below is a read-only getter that calls Get with a string literal key and
		/// default options. Because the key is a literal, a term renamed in the localization data
		/// without changing its string here still compiles. The getter then returns whatever Get
		/// gives for that key.
		/// </summary>
		public static string ReviewRequestLaterButton { get { return ScriptLocalization.Get ("ReviewRequestLaterButton"); } }
		public static string ReviewRequestRateButton { get { return ScriptLocalization.Get ("ReviewRequestRateButton"); } }
		public static string ReviewRequestText { get { return ScriptLocalization.Get ("ReviewRequestText"); } }
		public static string ReviewRequestTitle { get { return ScriptLocalization.Get ("ReviewRequestTitle"); } }
		/// <summary>
		/// In these single-word terms the property name and the key are the same text, so searching
		/// for either finds both the code and the term.
		/// </summary>
		public static string CancelWord { get { return ScriptLocalization.Get ("CancelWord"); } }
		public static string ContinueWord { get { return ScriptLocalization.Get ("ContinueWord"); } }
		public static string BuyWord { get { return ScriptLocalization.Get ("BuyWord"); } }
		public static string EncounterWord { get { return ScriptLocalization.Get ("EncounterWord"); } }
		public static string EnterWord { get { return ScriptLocalization.Get ("EnterWord"); } }
		public static string ErrorWord { get { return ScriptLocalization.Get ("ErrorWord"); } }
		public static string GoWord { get { return ScriptLocalization.Get ("GoWord"); } }
		public static string LeftWord { get { return ScriptLocalization.Get ("LeftWord"); } }
		public static string MinutesWord { get { return ScriptLocalization.Get ("MinutesWord"); } }
		public static string NoWord { get { return ScriptLocalization.Get ("NoWord"); } }
		public static string OkWord { get { return ScriptLocalization.Get ("OkWord"); } }
		public static string PurchasedWord { get { return ScriptLocalization.Get ("PurchasedWord"); } }
		public static string StartWord { get { return ScriptLocalization.Get ("StartWord"); } }
		public static string StepsWord { get { return ScriptLocalization.Get ("StepsWord"); } }
		public static string StopWord { get { return ScriptLocalization.Get ("StopWord"); } }
		public static string WalkWord { get { return ScriptLocalization.Get ("WalkWord"); } }
		public static string YesWord { get { return ScriptLocalization.Get ("YesWord"); } }
		/// <summary>
		/// These four keys contain spaces, which a C# identifier cannot hold. The property names
		/// therefore use an underscore for each space, while the strings passed to Get keep the
		/// spaces. Search by the string, not the property name, to find the term in the data.
		/// </summary>
		public static string AR_timer { get { return ScriptLocalization.Get ("AR timer"); } }
		public static string AR_taps { get { return ScriptLocalization.Get ("AR taps"); } }
		public static string AR_lose_time { get { return ScriptLocalization.Get ("AR lose time"); } }
		public static string AR_lose_clicks { get { return ScriptLocalization.Get ("AR lose clicks"); } }
		/// <summary>
		/// Both the property name and the key start with IMG_ here; the key is passed exactly as
		/// written.
		/// </summary>
		public static string IMG_BuyCaseButton { get { return ScriptLocalization.Get ("IMG_BuyCaseButton"); } }
		public static string IMG_StartCaseButton { get { return ScriptLocalization.Get ("IMG_StartCaseButton"); } }
		/// <summary>
		/// Most Title properties in this block have a Text counterpart with the same prefix in the
		/// block that follows, such as ARNotSupportedTitle and ARNotSupportedText. Reading a title
		/// and its text performs two separate lookups.
		/// </summary>
		public static string ARNotSupportedTitle { get { return ScriptLocalization.Get ("ARNotSupportedTitle"); } }
		/// <summary>
		/// AndroidPermissionTitle has no single Text partner; instead two Text terms,
		/// AndroidCameraPermissionText and AndroidLocationPermissionText, share its Android prefix.
		/// </summary>
		public static string AndroidPermissionTitle { get { return ScriptLocalization.Get ("AndroidPermissionTitle"); } }
		public static string BoosterExpiredTitle { get { return ScriptLocalization.Get ("BoosterExpiredTitle"); } }
		public static string CancelBoosterTitle { get { return ScriptLocalization.Get ("CancelBoosterTitle"); } }
		public static string CancelWaitTitle { get { return ScriptLocalization.Get ("CancelWaitTitle"); } }
		public static string CancelWalkTitle { get { return ScriptLocalization.Get ("CancelWalkTitle"); } }
		public static string CaseNotAvailableTitle { get { return ScriptLocalization.Get ("CaseNotAvailableTitle"); } }
		public static string CheatingNotifTitle { get { return ScriptLocalization.Get ("CheatingNotifTitle"); } }
		public static string DisabledPedometerNotifTitle { get { return ScriptLocalization.Get ("DisabledPedometerNotifTitle"); } }
		public static string DoYouLikeGameTitle { get { return ScriptLocalization.Get ("DoYouLikeGameTitle"); } }
		public static string EmailRequestTitle { get { return ScriptLocalization.Get ("EmailRequestTitle"); } }
		public static string EncounterNotifTitle { get { return ScriptLocalization.Get ("EncounterNotifTitle"); } }
		/// <summary>
		/// No Text term shares this title's full prefix. IOSMissingPermission, without a suffix,
		/// sits among the IOS terms further down, and IOSCameraPermissionText sits in the Text
		/// block.
		/// </summary>
		public static string IOSMissingPermissionTitle { get { return ScriptLocalization.Get ("IOSMissingPermissionTitle"); } }
		public static string LeaveCaseTitle { get { return ScriptLocalization.Get ("LeaveCaseTitle"); } }
		public static string LocationReachedNotifTitle { get { return ScriptLocalization.Get ("LocationReachedNotifTitle"); } }
		public static string MinigameCancelTitle { get { return ScriptLocalization.Get ("MinigameCancelTitle"); } }
		public static string NoSharesLeftTitle { get { return ScriptLocalization.Get ("NoSharesLeftTitle"); } }
		public static string NoWatchesLeftTitle { get { return ScriptLocalization.Get ("NoWatchesLeftTitle"); } }
		public static string NotAvailablePurchaseTitle { get { return ScriptLocalization.Get ("NotAvailablePurchaseTitle"); } }
		public static string OpenGPSTitle { get { return ScriptLocalization.Get ("OpenGPSTitle"); } }
		public static string PurchaseSuccessTitle { get { return ScriptLocalization.Get ("PurchaseSuccessTitle"); } }
		public static string ShareErrorTitle { get { return ScriptLocalization.Get ("ShareErrorTitle"); } }
		public static string ShareThanksTitle { get { return ScriptLocalization.Get ("ShareThanksTitle"); } }
		public static string TimeOutTitle { get { return ScriptLocalization.Get ("TimeOutTitle"); } }
		/// <summary>
		/// The three TimeRunDefaultNotif titles differ only by the digit in the key, and each is a
		/// separate term. Code that picks one by a number has to map that number to the matching
		/// property itself, or build the key string and call Get.
		/// </summary>
		public static string TimeRunDefaultNotif0Title { get { return ScriptLocalization.Get ("TimeRunDefaultNotif0Title"); } }
		public static string TimeRunDefaultNotif1Title { get { return ScriptLocalization.Get ("TimeRunDefaultNotif1Title"); } }
		public static string TimeRunDefaultNotif2Title { get { return ScriptLocalization.Get ("TimeRunDefaultNotif2Title"); } }
		/// <summary>
		/// Unlike its neighbours, this key puts Title first, followed by an underscore, so it does
		/// not fit the Title-suffix pattern of the block.
		/// </summary>
		public static string Title_NameInputScreen { get { return ScriptLocalization.Get ("Title_NameInputScreen"); } }
		public static string UnknownErrorTitle { get { return ScriptLocalization.Get ("UnknownErrorTitle"); } }
		public static string WaitToShareTitle { get { return ScriptLocalization.Get ("WaitToShareTitle"); } }
		public static string WaitToWatchTitle { get { return ScriptLocalization.Get ("WaitToWatchTitle"); } }
		public static string WatchErrorTitle { get { return ScriptLocalization.Get ("WatchErrorTitle"); } }
		public static string WatchSkippedTitle { get { return ScriptLocalization.Get ("WatchSkippedTitle"); } }
		public static string WatchThanksTitle { get { return ScriptLocalization.Get ("WatchThanksTitle"); } }
		/// <summary>
		/// The Text terms mostly follow the order of the Title block above. Each one is fetched on
		/// its own.
		/// </summary>
		public static string ARNotSupportedText { get { return ScriptLocalization.Get ("ARNotSupportedText"); } }
		public static string AndroidCameraPermissionText { get { return ScriptLocalization.Get ("AndroidCameraPermissionText"); } }
		public static string AndroidLocationPermissionText { get { return ScriptLocalization.Get ("AndroidLocationPermissionText"); } }
		public static string BoosterExpiredText { get { return ScriptLocalization.Get ("BoosterExpiredText"); } }
		public static string CancelBoosterText { get { return ScriptLocalization.Get ("CancelBoosterText"); } }
		public static string CancelWaitText { get { return ScriptLocalization.Get ("CancelWaitText"); } }
		public static string CancelWalkText { get { return ScriptLocalization.Get ("CancelWalkText"); } }
		public static string CaseNotAvailableText { get { return ScriptLocalization.Get ("CaseNotAvailableText"); } }
		public static string CheatingNotifText { get { return ScriptLocalization.Get ("CheatingNotifText"); } }
		public static string DisabledPedometerNotifText { get { return ScriptLocalization.Get ("DisabledPedometerNotifText"); } }
		public static string DoYouLikeGameText { get { return ScriptLocalization.Get ("DoYouLikeGameText"); } }
		public static string EmailRequestText { get { return ScriptLocalization.Get ("EmailRequestText"); } }
		public static string EncounterNotifText { get { return ScriptLocalization.Get ("EncounterNotifText"); } }
		public static string IOSCameraPermissionText { get { return ScriptLocalization.Get ("IOSCameraPermissionText"); } }
		public static string LeaveCaseText { get { return ScriptLocalization.Get ("LeaveCaseText"); } }
		public static string LocationReachedNotifText { get { return ScriptLocalization.Get ("LocationReachedNotifText"); } }
		public static string MinigameCancelText { get { return ScriptLocalization.Get ("MinigameCancelText"); } }
		public static string NoSharesLeftText { get { return ScriptLocalization.Get ("NoSharesLeftText"); } }
		public static string NoWatchesLeftText { get { return ScriptLocalization.Get ("NoWatchesLeftText"); } }
		public static string NotAvailablePurchaseText { get { return ScriptLocalization.Get ("NotAvailablePurchaseText"); } }
		public static string OpenGPSText { get { return ScriptLocalization.Get ("OpenGPSText"); } }
		public static string PurchaseSuccessText { get { return ScriptLocalization.Get ("PurchaseSuccessText"); } }
		public static string ShareErrorText { get { return ScriptLocalization.Get ("ShareErrorText"); } }
		public static string ShareThanksText { get { return ScriptLocalization.Get ("ShareThanksText"); } }
		public static string TimeOutText { get { return ScriptLocalization.Get ("TimeOutText"); } }
		public static string TimeRunDefaultNotif0Text { get { return ScriptLocalization.Get ("TimeRunDefaultNotif0Text"); } }
		public static string TimeRunDefaultNotif1Text { get { return ScriptLocalization.Get ("TimeRunDefaultNotif1Text"); } }
		public static string TimeRunDefaultNotif2Text { get { return ScriptLocalization.Get ("TimeRunDefaultNotif2Text"); } }
		public static string UnknownErrorText { get { return ScriptLocalization.Get ("UnknownErrorText"); } }
		public static string WaitToShareText { get { return ScriptLocalization.Get ("WaitToShareText"); } }
		public static string WaitToWatchText { get { return ScriptLocalization.Get ("WaitToWatchText"); } }
		public static string WatchErrorText { get { return ScriptLocalization.Get ("WatchErrorText"); } }
		public static string WatchSkippedText { get { return ScriptLocalization.Get ("WatchSkippedText"); } }
		public static string WatchThanksText { get { return ScriptLocalization.Get ("WatchThanksText"); } }
		/// <summary>
		/// The case terms are numbered 1 to 4 in both the key and the property name, and the key is
		/// passed with its lowercase first letter as written.
		/// </summary>
		public static string case1ChapterText { get { return ScriptLocalization.Get ("case1ChapterText"); } }
		public static string case2ChapterText { get { return ScriptLocalization.Get ("case2ChapterText"); } }
		public static string case3ChapterText { get { return ScriptLocalization.Get ("case3ChapterText"); } }
		public static string case4ChapterText { get { return ScriptLocalization.Get ("case4ChapterText"); } }
		public static string case1Title { get { return ScriptLocalization.Get ("case1Title"); } }
		public static string case2Title { get { return ScriptLocalization.Get ("case2Title"); } }
		public static string case3Title { get { return ScriptLocalization.Get ("case3Title"); } }
		public static string case4Title { get { return ScriptLocalization.Get ("case4Title"); } }
		/// <summary>
		/// Among these Msg terms, tapBoosterToStartMsg, waitWhileToDestMsg and youAreApproachingMsg
		/// begin with a lowercase letter. Each property name copies its key exactly.
		/// </summary>
		public static string BoosterIsActiveMsg { get { return ScriptLocalization.Get ("BoosterIsActiveMsg"); } }
		public static string DetectingStepsMsg { get { return ScriptLocalization.Get ("DetectingStepsMsg"); } }
		public static string PathUnlockedMsg { get { return ScriptLocalization.Get ("PathUnlockedMsg"); } }
		public static string NeedToUnlockPathMsg { get { return ScriptLocalization.Get ("NeedToUnlockPathMsg"); } }
		public static string ReachedMsg { get { return ScriptLocalization.Get ("ReachedMsg"); } }
		public static string TimeLeftPanelMsg { get { return ScriptLocalization.Get ("TimeLeftPanelMsg"); } }
		public static string WaitButtonMsg { get { return ScriptLocalization.Get ("WaitButtonMsg"); } }
		public static string WalkButtonMsg { get { return ScriptLocalization.Get ("WalkButtonMsg"); } }
		public static string YouCantUseItemMsg { get { return ScriptLocalization.Get ("YouCantUseItemMsg"); } }
		public static string tapBoosterToStartMsg { get { return ScriptLocalization.Get ("tapBoosterToStartMsg"); } }
		public static string waitWhileToDestMsg { get { return ScriptLocalization.Get ("waitWhileToDestMsg"); } }
		public static string youAreApproachingMsg { get { return ScriptLocalization.Get ("youAreApproachingMsg"); } }
		/// <summary>
		/// Each IOSError key maps one-to-one to a property of the same name.
		/// </summary>
		public static string IOSErrorBackgroundRefreshDisabled { get { return ScriptLocalization.Get ("IOSErrorBackgroundRefreshDisabled"); } }
		public static string IOSErrorLocationServicesDisabled { get { return ScriptLocalization.Get ("IOSErrorLocationServicesDisabled"); } }
		public static string IOSErrorLocationServicesNotAuth { get { return ScriptLocalization.Get ("IOSErrorLocationServicesNotAuth"); } }
		public static string IOSMissingPermission { get { return ScriptLocalization.Get ("IOSMissingPermission"); } }
		/// <summary>
		/// EmailBody and EmailSubject are separate terms. A line break written as backslash-n in
		/// the stored body comes back from Get as a real line break.
		/// </summary>
		public static string ActiveEncounter { get { return ScriptLocalization.Get ("ActiveEncounter"); } }
		public static string EmailBody { get { return ScriptLocalization.Get ("EmailBody"); } }
		public static string EmailSubject { get { return ScriptLocalization.Get ("EmailSubject"); } }
		public static string NewRankAchievedText { get { return ScriptLocalization.Get ("NewRankAchievedText"); } }
		public static string NewRankAchievedTitle { get { return ScriptLocalization.Get ("NewRankAchievedTitle"); } }
		/// <summary>
		/// The fullGame_ keys combine an underscore prefix with camelCase, and the property names
		/// repeat them verbatim.
		/// </summary>
		public static string fullGame_contentGate { get { return ScriptLocalization.Get ("fullGame_contentGate"); } }
		public static string fullGame_purchaseFailure { get { return ScriptLocalization.Get ("fullGame_purchaseFailure"); } }
		public static string fullGame_purchaseSuccess { get { return ScriptLocalization.Get ("fullGame_purchaseSuccess"); } }
		/// <summary>
		/// popupClose sits between the fullGame_ terms, but its key has no fullGame_ prefix.
		/// </summary>
		public static string popupClose { get { return ScriptLocalization.Get ("popupClose"); } }
		public static string fullGame_unlockPopupTitle { get { return ScriptLocalization.Get ("fullGame_unlockPopupTitle"); } }
		public static string unlockFullStory { get { return ScriptLocalization.Get ("unlockFullStory"); } }
		/// <summary>
		/// This is the last term in the list. Any term added after it follows the same one-line
		/// pattern: a getter returning Get with the key literal.
		/// </summary>
		public static string missing_resources_explanation { get { return ScriptLocalization.Get ("missing_resources_explanation"); } }

		#endregion
	}
}
