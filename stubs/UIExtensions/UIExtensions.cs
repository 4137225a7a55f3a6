// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions): the filled circle graphic and the vertex colour gradient effect.
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
	public class UICircle : MaskableGraphic
	{
		public int fillPercent = 100;
	}

	public class Gradient : UIBehaviour
	{
		public Color vertex1 = Color.white;
	}
}
