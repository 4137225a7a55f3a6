/*
 * Gates and performs a Facebook link share and rewards successful shares, with the limits held in
 * Dialogue System Lua variables. Awake starts the Facebook SDK or reuses it if it is already
 * running. Share reads shareCounter, maxSharesPerCase, lastShareTime and minShareInterval, and
 * either shows a localized refusal with an analytics event or picks an image from FB_Image and
 * calls FB.ShareLink. ShareCallback updates those same variables, grants a free ride, saves and
 * advances FB_Image. It then passes a message to ShowDelayedNativeMessage through two fields and a
 * delayed Invoke.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using I2.Loc;
using PixelCrushers.DialogueSystem;
using UnityEngine;


public class FacebookManager : MonoBehaviour {
    /// <summary>
    /// ShareCallback stores the title and text here for ShowDelayedNativeMessage to read when the
    /// delayed Invoke fires, so a second callback inside the delay overwrites them.
    /// </summary>
    private string _msgToShowAfterDelayTitle = string.Empty;  
    private string _msgToShowAfterDelayText = string.Empty;  
   
    int luaNum;
    string image1 = "https://images.example/share1.png";
    string image2 = "https://images.example/share2.png";
    string image3 = "https://images.example/share3.png";
    string image4 = "https://images.example/share4.png";
    string image5 = "https://images.example/share5.png";
    string currentImage = "https://images.example/share0.png";
    int currentVal;
    int index;
    List<int> checkList = new List<int>();
   
    void Awake()
    {
        // ActivateApp needs an initialized SDK, so when Init is still required the call runs from
        // Init's completion callback instead.
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            //  Initialize the Facebook SDK
            FB.Init(() =>
            {
                FB.ActivateApp();});
        }
    }

	#region -   Calls   -
    public void LogIn()
    {
        var perms = new List<string>(){"public_profile"};
        // OnLogIn receives the outcome once the login flow ends.
        FB.LogInWithReadPermissions(perms, OnLogIn);
    }

    public void Share()
    {
        int currentSharesNum = DialogueLua.GetVariable("shareCounter").AsInt;
        int maxSharesNum = DialogueLua.GetVariable("maxSharesPerCase").AsInt;
        // The count limit is checked before the time limit, and the analytics event reports
        // remainingMins as -1 to tell this refusal apart from a wait.
        if (currentSharesNum >= maxSharesNum) {
            Debug.Log("[FacebookManager] Cannot share: max shares already used!");
            NativeDialog.Instance.ShowMessage(ScriptLocalization.NoSharesLeftTitle, 
                                              ScriptLocalization.NoSharesLeftText, 
                                              string.Empty, string.Empty);
            AnalyticsController.Instance.CustomEvent(AnalyticsEvent.SHARING,
                                                     new Dictionary<string, object>() 
                                                     { {"remainingMins", -1}, 
                                                     });
            return;
        } 
        // lastShareTime holds DateTime ticks as a string, the form ShareCallback writes after each
        // successful share.
        long prevShareTimeTicks = long.Parse(DialogueLua.GetVariable("lastShareTime").AsString); 
        long minutesSinceLastShare = (long) (DateTime.Now - new DateTime(prevShareTimeTicks)).TotalMinutes;
        long minShareInterval = DialogueLua.GetVariable("minShareInterval").AsInt;
        // The cast drops the fraction of the elapsed minutes, and one more minute is added to what
        // remains: with minShareInterval 30 and 12.8 minutes elapsed, 12 is used, 18 remain and 19
        // is shown.
        long restMinutes = minShareInterval - minutesSinceLastShare;
        if (restMinutes > 0 )  {
            restMinutes++; // rounding
            Debug.Log("[FacebookManager] Cannot share, need to wait more: " + restMinutes);
            NativeDialog.Instance.ShowMessage(ScriptLocalization.WaitToShareTitle, 
                                              string.Format(ScriptLocalization.WaitToShareText, restMinutes.ToString()), 
                                              "", "");
            AnalyticsController.Instance.CustomEvent(AnalyticsEvent.SHARING,
                                                 new Dictionary<string, object>() 
                                                 { {"remainingMins", (int)restMinutes}, 
                                                 });
            return;
        }

        // Values 0 to 4 select one of five images, and any other value leaves currentImage as it
        // already was.
        luaNum = DialogueLua.GetVariable("FB_Image").AsInt;

        if(luaNum == 0)
        {
            currentImage = image1;
        }
        else if(luaNum == 1)
        {
            currentImage = image2;
        }
        else if(luaNum == 2)
        {
            currentImage = image3;
        }
        else if(luaNum == 3)
        {
            currentImage = image4;
        }
        else if(luaNum == 4)
        {
            currentImage = image5;
        }    
        
        Uri image_link = new Uri(currentImage);
        Debug.Log("[FacebookManager] Sharing, current counter: " + currentSharesNum);
        // The counters change only in ShareCallback, so a share that is cancelled in the dialog
        // uses up neither the count nor the interval.
        FB.ShareLink(new Uri("http://www.game.example/facebookshare"),
                     "Silent Streets", "I've walked " + GameController.Instance.TotalGameSteps + " steps. Download the game!",
                     image_link, ShareCallback);
    }
    #endregion

    #region -   Private methods   -
    #endregion

    #region -   Event handlers   -
    //callbacks

    private void OnLogIn(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            AccessToken token = AccessToken.CurrentAccessToken;
        }
        else
        {
            Debug.Log("[FacebookManager] Cancelled Login");
        }
    }

    private void ShareCallback(IShareResult result)
    {
        Debug.Log("[FacebookManager] Result: " + result.RawResult);
        if (result.ResultDictionary != null)
        {
            foreach (string key in result.ResultDictionary.Keys) {
                Debug.Log("[FacebookManager] Result =>" + key + " : " + result.ResultDictionary[key].ToString());
            }
        }

        bool postSuccess = false;
        // A cancel or any error text counts as failure, and only the else branch changes the
        // counters, grants the reward and saves.
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("[FacebookManager] ShareLink Cancelled or with Error: " + result.Error);
            _msgToShowAfterDelayTitle = ScriptLocalization.ShareErrorTitle;
            _msgToShowAfterDelayText = ScriptLocalization.ShareErrorText;
            Invoke("ShowDelayedNativeMessage", 1.5f);
        }
        else
        {
            // Print post identifier of the shared content
            Debug.Log("[FacebookManager] ShareLink success! Post Id: " + result.PostId);
            postSuccess = true;
            // increase share counter
            int currentSharesNum = DialogueLua.GetVariable("shareCounter").AsInt + 1;
            DialogueLua.SetVariable("shareCounter", currentSharesNum);
            // update mintime between shares
            DialogueLua.SetVariable("lastShareTime", DateTime.Now.Ticks.ToString());
            //give 1 free ride and save 
            GUIController.Instance.SCounterPanel.GiveFreeRidesToPlayer(1);
            GameController.Instance.Save();
            // Notify player
            int maxSharesNum = DialogueLua.GetVariable("maxSharesPerCase").AsInt;
            int remainingSharesNum = maxSharesNum - currentSharesNum;
            // The clamp makes a counter already past the maximum show 0 rather than a negative
            // number.
            if (remainingSharesNum < 0) remainingSharesNum = 0;
            _msgToShowAfterDelayTitle = ScriptLocalization.ShareThanksTitle;
            _msgToShowAfterDelayText = string.Format(ScriptLocalization.ShareThanksText, remainingSharesNum.ToString());
            Invoke("ShowDelayedNativeMessage", 1.5f);

            // FB_Image cycles 0, 1, 2, 3, 4 and back to 0, which also steps the image Share picks
            // next. Both checks test this local copy, so only one of the two assignments runs.
            currentVal = DialogueLua.GetVariable("FB_Image").AsInt;
            if(currentVal >= 4)
            {
                 DialogueLua.SetVariable("FB_Image", 0);

            }
            if(currentVal < 4)
            {
                 DialogueLua.SetVariable("FB_Image", currentVal + 1);
            }
        }
        // track analytics
        AnalyticsController.Instance.CustomEvent(AnalyticsEvent.SHARE_RESULT,
                                             new Dictionary<string, object>() 
                                             { {"postSuccess", postSuccess}, 
                                             });
    }
    
    /// <summary>
    /// Invoke calls this by name, so the message appears 1.5 seconds after the share dialog
    /// returns.
    /// </summary>
    private void ShowDelayedNativeMessage() {
        Debug.Log("[FacebookManager] Delayed Msg: " + _msgToShowAfterDelayText);
        NativeDialog.Instance.ShowMessage(_msgToShowAfterDelayTitle, _msgToShowAfterDelayText, "", "");
    }
    #endregion
}
