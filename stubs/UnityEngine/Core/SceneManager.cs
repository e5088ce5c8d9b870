// Stand-in for the engine's SceneManager: a load rebuilds the one scene through Engine.SceneLoader at the end of the frame.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene( int sceneBuildIndex ) { Engine.SceneLoadPending = true; }
		public static void LoadScene( string sceneName ) { Engine.SceneLoadPending = true; }
	}
}
