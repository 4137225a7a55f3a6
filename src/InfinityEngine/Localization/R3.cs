/*
 * Gathers every localization key the game uses into one static lookup class, split by resource
 * kind into strings, sprites and audios. Each kind carries a comma-separated Names constant that
 * lists its keys in the same order as the members declared below it. String entries are ISIString
 * objects, built once when the strings class is first touched. Sprite entries are properties that
 * call ISILocalization.GetSprite with their key on every read. Adding, removing or renaming a key
 * means changing both the Names list and the matching member, because nothing here checks that the
 * two agree.
 */
using UnityEngine;
using UnityEngine.UI;
namespace InfinityEngine.Localization {
    /// <summary>
    /// Static root that holds only nested classes, so callers reach an entry as R3.strings.X or
    /// R3.sprites.X and never create an instance.
    /// </summary>
    public static class R3 {
        /// <summary>
        /// String keys. Each field wraps its key in an ISIString, and the value passed to the
        /// constructor, not the field's name, is the key that object holds. By convention the two
        /// are identical.
        /// </summary>
        public static class strings {
            /// <summary>
            /// Every string key, joined by commas with no spaces, in the same order as the fields
            /// below. Because it is a const, the compiler copies its value into each assembly that
            /// reads it, so those assemblies must be rebuilt to see a new key. A key containing a
            /// comma would be split in two by any reader that splits this list on commas.
            /// </summary>
            public const string Names = "AndroidPermissionTitle,AndroidCameraPermissionText,AndroidLocationPermissionText,IOSMissingPermission,PurchaseSuccessTitle,PurchaseSuccessText,NotAvailablePurchaseTitle,NotAvailablePurchaseText,UnknownErrorTitle,UnknownErrorText,WaitToShareTitle,WaitToShareText,NoSharesLeftTitle,NoSharesLeftText,ShareThanksTitle,ShareThanksText,ShareErrorTitle,ShareErrorText,WaitToWatchTitle,WaitToWatchText,NoWatchesLeftTitle,NoWatchesLeftText,WatchThanksTitle,WatchThanksText,WatchErrorTitle,WatchErrorText,WatchSkippedTitle,WatchSkippedText,BoosterExpiredTitle,BoosterExpiredText,CaseNotAvailableTitle,CaseNotAvailableText,LeaveCaseTitle,LeaveCaseText,MinigameCancelTitle,MinigameCancelText,LocationReachedNotifTitle,LocationReachedNotifText,EncounterNotifTitle,EncounterNotifText,DisabledPedometerNotifTitle,DisabledPedometerNotifText,CheatingNotifTitle,CheatingNotifText,IOSErrorBackgroundRefreshDisabled,IOSErrorLocationServicesDisabled,IOSErrorLocationServicesNotAuth,CancelWalkTitle,CancelWalkText,TimeOutTitle,TimeOutText,TimeRunDefaultNotif0Title,TimeRunDefaultNotif0Text,TimeRunDefaultNotif1Title,TimeRunDefaultNotif1Text,TimeRunDefaultNotif2Title,TimeRunDefaultNotif2Text,ReviewRequestTitle,ReviewRequestText,EmailRequestTitle,EmailRequestText,EmailSubject,EmailBody,DoYouLikeGameTitle,DoYouLikeGameText,ReviewRequestRateButton,ReviewRequestLaterButton,ARNotSupportedTitle,ARNotSupportedText,YouCantUseItemMsg,TimeLeftPanelMsg,BoosterIsActiveMsg,DetectingStepsMsg,ReachedMsg,PathUnlockedMsg,NeedToUnlockPathMsg,OkWord,CancelWord,YesWord,NoWord,ErrorWord,WalkWord,StepsWord,MinutesWord,LeftWord,StartWord,StopWord,ContinueWord,GoWord,EnterWord,EncounterWord,BuyWord,PurchasedWord,rankLabel0,rankLabel1,rankLabel2,rankLabel3,rankLabel4,rankLabel5,rankLabel6,rankLabel7,rankLabel8,rankLabel9,case1ChapterText,case2ChapterText,case3ChapterText,case4ChapterText,case1Title,case2Title,case3Title,case4Title,case1Description,case2Description,case3Description,case4Description,Encounter_c1_Chase,Encounter_c1_Graffity,Encounter_c1_Overseen,NewCase,Continue,Credits,Loading,WalkButtonMsg,WaitButtonMsg,tapBoosterToStartMsg,youAreApproachingMsg,waitWhileToDestMsg,CancelWaitTitle,CancelWaitText,Language";

            /// <summary>
            /// Static field initializers run in the order they are written, when the strings class
            /// is first used. All these ISIString objects are therefore created together at that
            /// point, not one at a time as each is read.
            /// </summary>
            public static ISIString AndroidPermissionTitle = new ISIString("AndroidPermissionTitle");
            public static ISIString AndroidCameraPermissionText = new ISIString("AndroidCameraPermissionText");
            public static ISIString AndroidLocationPermissionText = new ISIString("AndroidLocationPermissionText");
            public static ISIString IOSMissingPermission = new ISIString("IOSMissingPermission");
            /// <summary>
            /// From here on most keys come in Title/Text pairs that share a prefix, one string for
            /// a heading and one for the body. Keep new entries in that pair form so the two halves
            /// of a message stay next to each other.
            /// </summary>
            public static ISIString PurchaseSuccessTitle = new ISIString("PurchaseSuccessTitle");
            public static ISIString PurchaseSuccessText = new ISIString("PurchaseSuccessText");
            public static ISIString NotAvailablePurchaseTitle = new ISIString("NotAvailablePurchaseTitle");
            public static ISIString NotAvailablePurchaseText = new ISIString("NotAvailablePurchaseText");
            public static ISIString UnknownErrorTitle = new ISIString("UnknownErrorTitle");
            public static ISIString UnknownErrorText = new ISIString("UnknownErrorText");
            /// <summary>
            /// The Share and Watch families below follow the same sequence of cases: wait, none
            /// left, thanks and error. Watch also has a Skipped pair. An entry added to one family
            /// has no counterpart in the other unless it is added there too.
            /// </summary>
            public static ISIString WaitToShareTitle = new ISIString("WaitToShareTitle");
            public static ISIString WaitToShareText = new ISIString("WaitToShareText");
            public static ISIString NoSharesLeftTitle = new ISIString("NoSharesLeftTitle");
            public static ISIString NoSharesLeftText = new ISIString("NoSharesLeftText");
            public static ISIString ShareThanksTitle = new ISIString("ShareThanksTitle");
            public static ISIString ShareThanksText = new ISIString("ShareThanksText");
            public static ISIString ShareErrorTitle = new ISIString("ShareErrorTitle");
            public static ISIString ShareErrorText = new ISIString("ShareErrorText");
            public static ISIString WaitToWatchTitle = new ISIString("WaitToWatchTitle");
            public static ISIString WaitToWatchText = new ISIString("WaitToWatchText");
            public static ISIString NoWatchesLeftTitle = new ISIString("NoWatchesLeftTitle");
            public static ISIString NoWatchesLeftText = new ISIString("NoWatchesLeftText");
            public static ISIString WatchThanksTitle = new ISIString("WatchThanksTitle");
            public static ISIString WatchThanksText = new ISIString("WatchThanksText");
            public static ISIString WatchErrorTitle = new ISIString("WatchErrorTitle");
            public static ISIString WatchErrorText = new ISIString("WatchErrorText");
            public static ISIString WatchSkippedTitle = new ISIString("WatchSkippedTitle");
            public static ISIString WatchSkippedText = new ISIString("WatchSkippedText");
            public static ISIString BoosterExpiredTitle = new ISIString("BoosterExpiredTitle");
            public static ISIString BoosterExpiredText = new ISIString("BoosterExpiredText");
            public static ISIString CaseNotAvailableTitle = new ISIString("CaseNotAvailableTitle");
            public static ISIString CaseNotAvailableText = new ISIString("CaseNotAvailableText");
            public static ISIString LeaveCaseTitle = new ISIString("LeaveCaseTitle");
            public static ISIString LeaveCaseText = new ISIString("LeaveCaseText");
            public static ISIString MinigameCancelTitle = new ISIString("MinigameCancelTitle");
            public static ISIString MinigameCancelText = new ISIString("MinigameCancelText");
            /// <summary>
            /// Keys ending in NotifTitle/NotifText are kept apart from the plain Title/Text dialog
            /// pairs only by the Notif infix in their names.
            /// </summary>
            public static ISIString LocationReachedNotifTitle = new ISIString("LocationReachedNotifTitle");
            public static ISIString LocationReachedNotifText = new ISIString("LocationReachedNotifText");
            public static ISIString EncounterNotifTitle = new ISIString("EncounterNotifTitle");
            public static ISIString EncounterNotifText = new ISIString("EncounterNotifText");
            public static ISIString DisabledPedometerNotifTitle = new ISIString("DisabledPedometerNotifTitle");
            public static ISIString DisabledPedometerNotifText = new ISIString("DisabledPedometerNotifText");
            public static ISIString CheatingNotifTitle = new ISIString("CheatingNotifTitle");
            public static ISIString CheatingNotifText = new ISIString("CheatingNotifText");
            /// <summary>
            /// These three iOS error keys have a single string each, with no Title/Text pair.
            /// </summary>
            public static ISIString IOSErrorBackgroundRefreshDisabled = new ISIString("IOSErrorBackgroundRefreshDisabled");
            public static ISIString IOSErrorLocationServicesDisabled = new ISIString("IOSErrorLocationServicesDisabled");
            public static ISIString IOSErrorLocationServicesNotAuth = new ISIString("IOSErrorLocationServicesNotAuth");
            public static ISIString CancelWalkTitle = new ISIString("CancelWalkTitle");
            public static ISIString CancelWalkText = new ISIString("CancelWalkText");
            public static ISIString TimeOutTitle = new ISIString("TimeOutTitle");
            public static ISIString TimeOutText = new ISIString("TimeOutText");
            /// <summary>
            /// Numbered variants 0, 1 and 2, each stored as a separate Title/Text pair. A caller
            /// that picks one by number must name the field for that number, because nothing here
            /// maps a number to a field.
            /// </summary>
            public static ISIString TimeRunDefaultNotif0Title = new ISIString("TimeRunDefaultNotif0Title");
            public static ISIString TimeRunDefaultNotif0Text = new ISIString("TimeRunDefaultNotif0Text");
            public static ISIString TimeRunDefaultNotif1Title = new ISIString("TimeRunDefaultNotif1Title");
            public static ISIString TimeRunDefaultNotif1Text = new ISIString("TimeRunDefaultNotif1Text");
            public static ISIString TimeRunDefaultNotif2Title = new ISIString("TimeRunDefaultNotif2Title");
            public static ISIString TimeRunDefaultNotif2Text = new ISIString("TimeRunDefaultNotif2Text");
            public static ISIString ReviewRequestTitle = new ISIString("ReviewRequestTitle");
            public static ISIString ReviewRequestText = new ISIString("ReviewRequestText");
            public static ISIString EmailRequestTitle = new ISIString("EmailRequestTitle");
            public static ISIString EmailRequestText = new ISIString("EmailRequestText");
            public static ISIString EmailSubject = new ISIString("EmailSubject");
            public static ISIString EmailBody = new ISIString("EmailBody");
            public static ISIString DoYouLikeGameTitle = new ISIString("DoYouLikeGameTitle");
            public static ISIString DoYouLikeGameText = new ISIString("DoYouLikeGameText");
            public static ISIString ReviewRequestRateButton = new ISIString("ReviewRequestRateButton");
            public static ISIString ReviewRequestLaterButton = new ISIString("ReviewRequestLaterButton");
            public static ISIString ARNotSupportedTitle = new ISIString("ARNotSupportedTitle");
            public static ISIString ARNotSupportedText = new ISIString("ARNotSupportedText");
            public static ISIString YouCantUseItemMsg = new ISIString("YouCantUseItemMsg");
            public static ISIString TimeLeftPanelMsg = new ISIString("TimeLeftPanelMsg");
            public static ISIString BoosterIsActiveMsg = new ISIString("BoosterIsActiveMsg");
            public static ISIString DetectingStepsMsg = new ISIString("DetectingStepsMsg");
            public static ISIString ReachedMsg = new ISIString("ReachedMsg");
            public static ISIString PathUnlockedMsg = new ISIString("PathUnlockedMsg");
            public static ISIString NeedToUnlockPathMsg = new ISIString("NeedToUnlockPathMsg");
            /// <summary>
            /// Keys ending in Word hold a single word each, such as a button caption, and are used
            /// with no Title/Text pairing.
            /// </summary>
            public static ISIString OkWord = new ISIString("OkWord");
            public static ISIString CancelWord = new ISIString("CancelWord");
            public static ISIString YesWord = new ISIString("YesWord");
            public static ISIString NoWord = new ISIString("NoWord");
            public static ISIString ErrorWord = new ISIString("ErrorWord");
            public static ISIString WalkWord = new ISIString("WalkWord");
            public static ISIString StepsWord = new ISIString("StepsWord");
            public static ISIString MinutesWord = new ISIString("MinutesWord");
            public static ISIString LeftWord = new ISIString("LeftWord");
            public static ISIString StartWord = new ISIString("StartWord");
            public static ISIString StopWord = new ISIString("StopWord");
            public static ISIString ContinueWord = new ISIString("ContinueWord");
            public static ISIString GoWord = new ISIString("GoWord");
            public static ISIString EnterWord = new ISIString("EnterWord");
            public static ISIString EncounterWord = new ISIString("EncounterWord");
            public static ISIString BuyWord = new ISIString("BuyWord");
            public static ISIString PurchasedWord = new ISIString("PurchasedWord");
            /// <summary>
            /// Ten numbered rank labels, 0 through 9. Like the other numbered keys, they are
            /// separate fields with no indexer, so a caller that needs label n has to name the
            /// field for n itself.
            /// </summary>
            public static ISIString rankLabel0 = new ISIString("rankLabel0");
            public static ISIString rankLabel1 = new ISIString("rankLabel1");
            public static ISIString rankLabel2 = new ISIString("rankLabel2");
            public static ISIString rankLabel3 = new ISIString("rankLabel3");
            public static ISIString rankLabel4 = new ISIString("rankLabel4");
            public static ISIString rankLabel5 = new ISIString("rankLabel5");
            public static ISIString rankLabel6 = new ISIString("rankLabel6");
            public static ISIString rankLabel7 = new ISIString("rankLabel7");
            public static ISIString rankLabel8 = new ISIString("rankLabel8");
            public static ISIString rankLabel9 = new ISIString("rankLabel9");
            /// <summary>
            /// The case1 to case4 families (ChapterText, Title, Description) are grouped by kind,
            /// not by case. Adding a fifth case means adding one field to each of the three groups
            /// and the matching entries at the same positions in Names.
            /// </summary>
            public static ISIString case1ChapterText = new ISIString("case1ChapterText");
            public static ISIString case2ChapterText = new ISIString("case2ChapterText");
            public static ISIString case3ChapterText = new ISIString("case3ChapterText");
            public static ISIString case4ChapterText = new ISIString("case4ChapterText");
            public static ISIString case1Title = new ISIString("case1Title");
            public static ISIString case2Title = new ISIString("case2Title");
            public static ISIString case3Title = new ISIString("case3Title");
            public static ISIString case4Title = new ISIString("case4Title");
            public static ISIString case1Description = new ISIString("case1Description");
            public static ISIString case2Description = new ISIString("case2Description");
            public static ISIString case3Description = new ISIString("case3Description");
            public static ISIString case4Description = new ISIString("case4Description");
            /// <summary>
            /// Encounter keys put the case number inside the name (c1), followed by a suffix for
            /// the specific encounter.
            /// </summary>
            public static ISIString Encounter_c1_Chase = new ISIString("Encounter_c1_Chase");
            public static ISIString Encounter_c1_Graffity = new ISIString("Encounter_c1_Graffity");
            public static ISIString Encounter_c1_Overseen = new ISIString("Encounter_c1_Overseen");
            public static ISIString NewCase = new ISIString("NewCase");
            public static ISIString Continue = new ISIString("Continue");
            public static ISIString Credits = new ISIString("Credits");
            public static ISIString Loading = new ISIString("Loading");
            public static ISIString WalkButtonMsg = new ISIString("WalkButtonMsg");
            public static ISIString WaitButtonMsg = new ISIString("WaitButtonMsg");
            public static ISIString tapBoosterToStartMsg = new ISIString("tapBoosterToStartMsg");
            public static ISIString youAreApproachingMsg = new ISIString("youAreApproachingMsg");
            public static ISIString waitWhileToDestMsg = new ISIString("waitWhileToDestMsg");
            public static ISIString CancelWaitTitle = new ISIString("CancelWaitTitle");
            public static ISIString CancelWaitText = new ISIString("CancelWaitText");
            /// <summary>
            /// Last key, and the same last entry as in the Names list above. Append new keys after
            /// it in both places so the order stays the same.
            /// </summary>
            public static ISIString Language = new ISIString("Language");

        }

        /// <summary>
        /// Sprite keys. Unlike strings, these are properties, so no object is stored here. Each
        /// read calls ISILocalization.GetSprite again, so the caller gets whatever that method
        /// returns at the moment of the read, not a value fixed when the class was first used.
        /// </summary>
        public static class sprites {
            /// <summary>
            /// Every sprite key, joined by commas, in the same order as the properties below. It is
            /// const, so it is copied into any assembly that reads it at compile time, just like
            /// the list in strings.
            /// </summary>
            public const string Names = "Title,Subtitle,BuyBooster,BuyNewChapter,GetFreeRides,BoosterAmberTag,BoosterBlueTag,BoosterGreenTag,HoursBooster,OneDayBooster,DaysBooster,RidesBooster,FacebookShare,FindWifeMinigame,WatchAd,StartCaseButton,BuyCaseButton";

            /// <summary>
            /// Each getter passes a key that is identical to the property's name. When renaming a
            /// property, change the string literal and the Names entry as well, or the property
            /// will keep looking up the old key.
            /// </summary>
            public static Sprite Title { get { return ISILocalization.GetSprite("Title"); } }
            public static Sprite Subtitle { get { return ISILocalization.GetSprite("Subtitle"); } }
            public static Sprite BuyBooster { get { return ISILocalization.GetSprite("BuyBooster"); } }
            public static Sprite BuyNewChapter { get { return ISILocalization.GetSprite("BuyNewChapter"); } }
            public static Sprite GetFreeRides { get { return ISILocalization.GetSprite("GetFreeRides"); } }
            public static Sprite BoosterAmberTag { get { return ISILocalization.GetSprite("BoosterAmberTag"); } }
            public static Sprite BoosterBlueTag { get { return ISILocalization.GetSprite("BoosterBlueTag"); } }
            public static Sprite BoosterGreenTag { get { return ISILocalization.GetSprite("BoosterGreenTag"); } }
            public static Sprite HoursBooster { get { return ISILocalization.GetSprite("HoursBooster"); } }
            public static Sprite OneDayBooster { get { return ISILocalization.GetSprite("OneDayBooster"); } }
            public static Sprite DaysBooster { get { return ISILocalization.GetSprite("DaysBooster"); } }
            public static Sprite RidesBooster { get { return ISILocalization.GetSprite("RidesBooster"); } }
            public static Sprite FacebookShare { get { return ISILocalization.GetSprite("FacebookShare"); } }
            public static Sprite FindWifeMinigame { get { return ISILocalization.GetSprite("FindWifeMinigame"); } }
            public static Sprite WatchAd { get { return ISILocalization.GetSprite("WatchAd"); } }
            public static Sprite StartCaseButton { get { return ISILocalization.GetSprite("StartCaseButton"); } }
            public static Sprite BuyCaseButton { get { return ISILocalization.GetSprite("BuyCaseButton"); } }

        }

        /// <summary>
        /// Audio keys. This class declares no members apart from Names, so callers can find no
        /// audio entry here.
        /// </summary>
        public static class audios {
            /// <summary>
            /// Holds no keys, which matches the absence of any audio members. Code that splits this
            /// list on commas should expect to get back no usable key.
            /// </summary>
            public const string Names = "";

        }

    }
}
