// Stand-in for TextMeshPro (namespace TMPro): a text component that holds its string; nothing is
// rendered.
namespace TMPro
{
	public class TextMeshPro : UnityEngine.Behaviour
	{
		public string text = "";
	}
}
