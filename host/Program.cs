// The start: plays the engine's part for the first scene. That scene holds StartupLoader, SteamManager and
// JoggernautsStoryInfo; everything else is made on first use. Runs frames until Application.Quit or a bound.
using DalviBex.Joggernauts;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 300;
		new GameObject("StartupLoader").AddComponent<StartupLoader>();
		new GameObject("SteamManager").AddComponent<SteamManager>();
		new GameObject("JoggernautsStoryInfo").AddComponent<JoggernautsStoryInfo>();
		EngineLoop.Frames(frames);
		Debug.Log("Ran " + Time.frameCount + " frames; active scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		return 0;
	}
}
