/*
 * Marks the current language's button bold and non-clickable and the others normal. Buttons are
 * matched by their GameObject name against a language code.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageScreen : MonoBehaviour
{
	[SerializeField]
	private Text[] _langButtons;

	private void Awake()
	{
			// Requires StartScreen.Instance to exist when this screen wakes.
			HighlightButton(StartScreen.Instance.CurrentLanguageCode);
	}

	public void OnLanguageSelected(string lang)
	{
			HighlightButton(lang);
	}

	private void HighlightButton(string langCode)
	{
			for (int i = 0; i < _langButtons.Length; i++)
			{
					if(_langButtons[i].gameObject.name == langCode)
					{
							_langButtons[i].fontStyle = FontStyle.Bold;
							_langButtons[i].GetComponent<Button>().interactable = false;
					}
					else
					{
							_langButtons[i].fontStyle = FontStyle.Normal;
							_langButtons[i].GetComponent<Button>().interactable = true;
					}
			}
	}
}
