// Stand-in for Unity's UI graphics (UnityEngine.UI): Graphic, MaskableGraphic, Text, Image, RawImage; plus the TextAnchor and FontStyle enums (UnityEngine).
using System;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, MiddleLeft = 3, MiddleCenter }
	public enum FontStyle { Normal, Bold, BoldAndItalic = 3 }
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] protected Color m_Color = Color.white;
		public virtual Color color { get { return m_Color; } set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
		public RectTransform rectTransform { get { return transform as RectTransform ?? GetComponent<RectTransform>(); } }
		public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
		/// <summary>
		/// The dirty hooks are empty in this stub, so nothing is queued for a rebuild; in Unity
		/// they register the graphic with the canvas update registry.
		/// </summary>
		public virtual void SetLayoutDirty() { }
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		static readonly Regex s_Tags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");
		[SerializeField] protected string m_Text = "";
		public int fontSize = 14;
		public FontStyle fontStyle = FontStyle.Normal;
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public bool supportRichText = true;

		public virtual string text
		{
			get { return m_Text; }
			set { value = value ?? ""; if (m_Text == value) return; m_Text = value; SetVerticesDirty(); SetLayoutDirty(); }
		}

		// Layout size from the text: each character is half the font size wide, each line one font size high.
		float CharWidth { get { return fontSize * (fontStyle == FontStyle.Bold || fontStyle == FontStyle.BoldAndItalic ? 0.55f : 0.5f); } }
		string[] Lines { get { return (supportRichText ? s_Tags.Replace(m_Text ?? "", "") : m_Text ?? "").Split('\n'); } }

		public virtual float preferredWidth
		{
			// Width is estimated from character counts here, whereas Unity's Text measures the
			// glyphs of its font.
			get { float w = 0; foreach (string l in Lines) w = Math.Max(w, l.Length * CharWidth); return w; }
		}
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple }
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1;
		public Type type = Type.Simple;

		public Sprite sprite { get { return m_Sprite; } set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;
		[SerializeField] Rect m_UVRect = new Rect(0, 0, 1, 1);
	}
}
