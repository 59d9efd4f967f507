// Stand-in of the post-processing package (outside code): the behaviour that a camera enables, and the utility that destroys materials.
namespace UnityEngine.PostProcessing
{
	public class PostProcessingBehaviour : MonoBehaviour { }

	public static class GraphicsUtils
	{
		public static void Destroy(Object obj) { Object.DestroyImmediate(obj); }
	}
}
