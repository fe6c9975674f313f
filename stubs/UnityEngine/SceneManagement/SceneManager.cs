// Stand-in for the Unity engine: SceneManager. A scene is built by the code registered with
// EngineHost.RegisterScene; the load happens at the start of the next frame.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return Engine.LoadSceneAsync(sceneName);
		}
	}
}
