// File: NativeDialog.cs
// Desc: Native dialogs wrapper.

using UnityEngine;

/// <summary>
/// Lazily created singleton around an Android Java plugin class; creating it binds that class,
/// which needs the Android Java bridge.
/// </summary>
public class NativeDialog
{	
	[System.Serializable]
	public class Content
	{
		public string title;
		public string message;
		/// <summary>
		/// Defaults are localized when a Content is constructed.
		/// </summary>
		public string buttonTitle = I2.Loc.ScriptLocalization.OkWord;
		public string cancelButtonTitle = I2.Loc.ScriptLocalization.CancelWord;
	}

	private AndroidJavaClass _androidClass;

    static NativeDialog _s_instance;
    NativeDialog()
    {
	    _androidClass = new AndroidJavaClass ("com.jallelio.androidplugins.NativeDialogPlugin");
    }
    
    public static NativeDialog Instance
    {
        get
        {
            if (_s_instance != null)
                return _s_instance;
            
            _s_instance = new NativeDialog();
            return _s_instance;
        }
    }

	/// <summary>
	/// Sends the localized OK text as the button title and an empty cancel title.
	/// </summary>
	public void ShowMessage(string title, string message, string closeButtonName = "", string returnGameObjectName = "")
	{
		string okTitle = I2.Loc.ScriptLocalization.OkWord;
		
		Debug.Log ("[NativeDialog] Show Message: " + title );
		_androidClass.CallStatic ("Show", title, message, okTitle, string.Empty, returnGameObjectName);
	}

	/// <summary>
	/// Forwards title, message, button title, cancel title and return object name, in that order,
	/// to the plugin's static "Show".
	/// </summary>
	public void Show(NativeDialog.Content content, string returnGameObjectName)
	{
		
		Debug.Log ("[NativeDialog] Show Native Dialog: " + content.title );
		_androidClass.CallStatic ("Show", content.title, content.message, 
			content.buttonTitle, content.cancelButtonTitle, returnGameObjectName);
	}
}
