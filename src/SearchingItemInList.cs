using UnityEngine;
using UnityEngine.UI;

public class SearchingItemInList : MonoBehaviour
{
    public Text txt;
    public Image checkedImg;
    public bool isChecked;
    // Use this for initialization
    void Awake()
    {
        updateChecked();
    }

    void updateChecked()
    {
        // The check image is shown while the entry is unchecked and hidden once it is checked, so
        // the flag and the visibility run opposite ways.
        checkedImg.gameObject.SetActive(!isChecked);
    }

    public bool check
    {
        get { return isChecked; }
        set { isChecked = value; updateChecked(); }
    }
    public string text
    {
        set { txt.text = value; }
    }
}
