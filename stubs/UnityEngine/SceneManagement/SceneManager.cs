// Stands in for UnityEngine.SceneManagement.SceneManager: loads the scenes whose builders were registered with StandIn.
namespace UnityEngine.SceneManagement
{
	public class SceneManager
	{
		// Inside a frame the load happens when the frame ends; outside one, at once.
		public static void LoadScene(string sceneName)
		{
			if (Known(sceneName))
				Engine.RequestScene(new AsyncOperation { scene = sceneName, sync = true });
		}

		// Loads in the background: progress stops at 0.9 until allowSceneActivation, then the scene switches at the end of a frame.
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			if (!Known(sceneName))
				return null;
			var op = new AsyncOperation { scene = sceneName };
			Engine.RequestScene(op);
			return op;
		}

		// Only a scene still waiting to switch in can be unloaded: the loaded one is the only scene.
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			foreach (AsyncOperation op in Engine.sceneOps)
				if (op.scene == sceneName && !op.sync)
				{
					Engine.sceneOps.Remove(op);
					return new AsyncOperation { scene = sceneName, progress = 1f, isDone = true };
				}
			StandIn.Print("[error] Scene to unload is invalid");
			return null;
		}

		static bool Known(string sceneName)
		{
			if (StandIn.HasScene(sceneName))
				return true;
			StandIn.Print("[error] Scene '" + sceneName + "' couldn't be loaded");
			return false;
		}
	}
}
