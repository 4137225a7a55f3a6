/*
 * A list row that shows a text label and a check mark; setting check stores the flag and shows or
 * hides the check image to match.
 */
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
        checkedImg.gameObject.SetActive(isChecked);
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
