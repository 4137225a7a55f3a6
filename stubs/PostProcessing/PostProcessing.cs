// Stand-in for Unity's post-processing stack runtime: the camera effect behaviour and its object clean-up helper.
namespace UnityEngine.PostProcessing
{
	public class PostProcessingBehaviour : MonoBehaviour { }

	public static class GraphicsUtils
	{
		public static void Destroy(Object obj)
		{
			if (obj != null) Object.Destroy(obj);
		}
	}
}
