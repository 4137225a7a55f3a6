using UnityEngine;

#if UNITY_ANDROID
using System.IO;
#endif

/// <summary>
/// Handles the downloading of the OBB. It will report at runtime what the state of the OBB
/// is and let you know if you need to finish the download.
/// </summary>
public class ObbHandler : MonoBehaviour
{

	IGooglePlayObbDownloader obbDownloader;

    public bool CheckObb = true;

    void Awake()
	{
        Debug.Log("OBB Check" + (CheckObb ? string.Empty : " -- aborting - check is disabled..."));
        if(!CheckObb) {
            return;
        }
        
        string osInfo = SystemInfo.operatingSystem;
        Debug.Log("[ObbHandler] OS info: " + osInfo);
        if(osInfo.Contains("API-")) {
            string apiStr = osInfo.Substring(osInfo.IndexOf("API-"), 6);
            apiStr = apiStr.Substring(apiStr.IndexOf("-")+1, 2);
            int apiVersion = -1;
            if(int.TryParse(apiStr, out apiVersion)) {
                Debug.Log("[ObbHandler] Parsed API version: " + apiVersion);

                //Asking to read storage permission: Marshmallow(23), Naugat(24), Naugat(25):..
                if(apiVersion == 23 || apiVersion == 24 || apiVersion == 25) {
                     if(UniAndroidPermission.IsPermitted(AndroidPermission.READ_EXTERNAL_STORAGE)) {
                        Debug.Log("[ObbHandler] Read data permission is already granted.");
                     } else {
                        UniAndroidPermission.RequestPremission(AndroidPermission.READ_EXTERNAL_STORAGE,()=>{
				            Debug.Log("[ObbHandler] Granted Android permission: " + AndroidPermission.READ_EXTERNAL_STORAGE.ToString());
				            return;
                        },()=>{
				            Debug.LogWarning("[ObbHandler] Denied Android permission: " + AndroidPermission.READ_EXTERNAL_STORAGE.ToString());
			            });
                     }
                }
            } else {
                Debug.LogError("[ObbHandler] Could not parse the API version: " + apiStr);
            }
        }

    #if UNITY_ANDROID && !DISABLE_ANDROID_OBB_DOWNLOAD
		obbDownloader = GooglePlayObbDownloadManager.GetGooglePlayObbDownloader();
		obbDownloader.PublicKey = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
		string expPath = obbDownloader.GetExpansionFilePath();
		Debug.Log("Expansion path: " + expPath);
		if (expPath == null)
		{
			Debug.LogError("External storage is not available");
		}
		else
		{
		string mainPath = obbDownloader.GetMainOBBPath();
		Debug.Log("Main = ..." + (mainPath == null ? " NOT AVAILABLE" : mainPath.Substring(expPath.Length)));

		if (mainPath == null)
		{
			obbDownloader.FetchOBB();
			Debug.Log("post fetch obb call");
            string objectToReturn = gameObject.name;
            if(GameController.Instance != null && GameController.Instance.contentGateIsOpen) {
                objectToReturn = GameController.Instance.gameObject.name;
            }
            NativeDialog.Instance.Show(
            new NativeDialog.Content() {
                 title = I2.Loc.ScriptLocalization.ErrorWord,
                 message = I2.Loc.ScriptLocalization.missing_resources_explanation,
                 buttonTitle = I2.Loc.ScriptLocalization.OkWord,
                 cancelButtonTitle =I2.Loc.ScriptLocalization.OkWord
            }, objectToReturn);
        }
		
        if(mainPath != null) {
            FileInfo file = new FileInfo(mainPath);
            FileAttributes attr = file.Attributes;
            Debug.Log("obb file attributes: " + attr.ToString());
        }
		}
        #endif

    }
		
	
	public void OnDialogReturn(string buttonTitle) {
		Application.Quit();
	}
}
