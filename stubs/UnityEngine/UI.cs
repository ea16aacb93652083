// Stand-in for the engine's UI controls (UnityEngine.UI).
namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text { get; set; } = string.Empty;
	}
}
