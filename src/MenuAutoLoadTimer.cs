/*
 * Counts time spent in the scene and, once autoLoadAfterSeconds is reached, acts according to
 * currentScene. From the title it starts either the intro story scene or attract mode. From the
 * post-level and trophy story scenes it triggers the same action as the post-level button.
 * autoLoadScene is read only by the warning for unhandled scenes.
 */
using System;
using UnityEngine;

using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
	public class MenuAutoLoadTimer : MonoBehaviour
	{

		public float autoLoadAfterSeconds;
		public SceneName currentScene = SceneName.None;
		public SceneName autoLoadScene = SceneName.None;

		float timeInCurrentScene = 0;
		protected void Update()
		{
			timeInCurrentScene += Time.deltaTime;
			if (timeInCurrentScene >= autoLoadAfterSeconds)
			{
				switch(currentScene) {
					case SceneName.Menu015_title:
						// Random.value lies in 0 to 1, so the intro slideshow is picked about one
						// time in four and attract mode otherwise.
						bool slideShowTime = UnityEngine.Random.value > 0.75f;
						if (slideShowTime) {
							MusicManAger.JogInstance.StopBackgroundMusic();
							JoggernautsSceneManager.ImmediatelyGoToNonShipMenuScene(SceneName.Story210_intro);
						}else{
							AttractModeManager.Instance.Enter();
						}
						break;

					case SceneName.Story240_postlevel:
					case SceneName.Story260_trophiesIncomplete:
					case SceneName.Story270_trophiesAllGold:
					case SceneName.Story280_trophiesAllSecret:
						JoggernautsSceneManager.ButtonPressedStoryPostlevel();
						break;
					// Other scenes only log a warning; no scene change happens.
					default:
						Debug.LogWarning("Auto-loading an unhandled scene (" + autoLoadScene + ") from currentScene (" + currentScene + ") using the MenuAutoLoadTimer. (This is unsupported. Please make this transition explicit.)");
						break;
				}
			}
		}

	}
}
