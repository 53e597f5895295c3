using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
	// Team versus team: one copy of the level scene runs per team. The loading screen loads the level once
	// (team 0); this manager loads a second copy beside it for team 1 and reloads one team's copy on its death.
	public class JoggernautsTeamVsTeamManager : Singleton<JoggernautsTeamVsTeamManager>
	{
		// Static: this manager lives in a level scene, which ReloadSceneForTeam may unload.
		protected static Scene[] _teamScenes = new Scene[2];
		// Teams whose copies are loading, in the order they were asked for (scenes load in that order).
		protected static Queue<int> _pendingTeams = new Queue<int>();
		// Each team's level manager that was started: in this mode level managers leave spawning to this manager.
		protected static JoggernautsLevelManager[] _started = new JoggernautsLevelManager[2];

		// Both teams start together once both copies are up; a reloaded copy starts at once.
		protected virtual void Update()
		{
			JoggernautsLevelManager[] managers = { JoggernautsLevelManager.GetInstanceForTeam(0), JoggernautsLevelManager.GetInstanceForTeam(1) };
			if (managers[0] == null || managers[1] == null)
			{
				return;
			}
			for (int team = 0; team < managers.Length; team++)
			{
				if (managers[team] != _started[team])
				{
					_started[team] = managers[team];
					managers[team].LevelStartSpawnCharacters();
				}
			}
		}

		// Called by each level scene's JoggernautsLevelManager.Awake.
		public virtual int GetTeamForSceneAtLoad(Scene scene)
		{
			int team;
			if (_pendingTeams.Count > 0)
			{
				team = _pendingTeams.Dequeue();
			}
			else
			{
				// A fresh load of the level: it is team 0's, and team 1 gets its own copy.
				team = 0;
				LoadSceneForTeam(scene.name, 1);
			}
			_teamScenes[team] = scene;
			return team;
		}

		public virtual void ReloadSceneForTeam(int team)
		{
			Scene scene = _teamScenes[team];
			SceneManager.UnloadSceneAsync(scene);
			LoadSceneForTeam(scene.name, team);
		}

		protected virtual void LoadSceneForTeam(string sceneName, int team)
		{
			_pendingTeams.Enqueue(team);
			SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
		}
	}
}
