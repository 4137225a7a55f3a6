// Stand-in for I2 Localization's Localize component: shows its term's translation on the object's Text.
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
	public class Localize : MonoBehaviour
	{
		public string Term;

		public void SetTerm(string primary)
		{
			Term = primary;
			OnLocalize();
		}

		void OnEnable()
		{
			LocalizationManager.OnLocalizeEvent -= OnLocalize;
			LocalizationManager.OnLocalizeEvent += OnLocalize;
			OnLocalize();
		}

		void OnDisable() { LocalizationManager.OnLocalizeEvent -= OnLocalize; }

		void Start() { OnLocalize(); }

		/// <summary>
		/// Fills only a Text or a TextMeshPro; I2's Localize also drives other targets such as
		/// TextMeshProUGUI and images.
		/// </summary>
		public void OnLocalize()
		{
			if (this == null) { LocalizationManager.OnLocalizeEvent -= OnLocalize; return; }
			if (string.IsNullOrEmpty(Term)) return;
			string t = LocalizationManager.GetTranslation(Term);
			if (t == null) return;
			Text text = GetComponent<Text>();
			if (text != null) { text.text = t; return; }
			TMPro.TextMeshPro tmp = GetComponent<TMPro.TextMeshPro>();
			if (tmp != null) tmp.text = t;
		}
	}
}
