// Stand-in for the engine's scene loading (UnityEngine.SceneManagement) and its serialization
// attributes (UnityEngine.Serialization): loading a scene destroys every object of the current one
// and records the new scene's name; no scene files exist here.
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static string loadedScene { get; private set; } = "";

		public static void LoadScene(string sceneName)
		{
			foreach (GameObject g in Engine.objects.ToList())
			{
				Object.Destroy(g);
			}
			loadedScene = sceneName;
		}
	}
}

namespace UnityEngine.Serialization
{
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class FormerlySerializedAsAttribute : System.Attribute
	{
		public FormerlySerializedAsAttribute(string oldName) { }
	}
}
