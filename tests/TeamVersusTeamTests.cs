/*
 * Runs a team-versus-team game from the deck screen: two teams of two, each with its own copy of
 * the level in its own additively loaded scene, found per team by Lm. Scene-loaded handlers make
 * the newly loaded copy the active scene while it is built and restore the previous active scene
 * afterwards; Dispose removes them. The test kills each team in turn to check that only that
 * team's copy reloads, then ends the level to check that the deck's next level is queued.
 */
using System.Linq;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

namespace DalviBex.Joggernauts.Tests
{
	public class TeamVersusTeamTests : EngineTest
	{
		// A scene loaded beside another holds its own objects: the fixture builds it while it is the active scene.
		Scene _active;
		/// <summary>
		/// Kept in fields so that Dispose can remove the same delegates it added.
		/// </summary>
		readonly UnityAction<Scene, LoadSceneMode> _enter, _leave;

		public TeamVersusTeamTests()
		{
			// Handlers run in the order they were added: _enter is added before the fixture and
			// _leave after it, so handlers the fixture adds while it is constructed run between
			// them, while the new scene is active.
			_enter = (s, m) => { _active = SceneManager.GetActiveScene(); if (m == LoadSceneMode.Additive) { SceneManager.SetActiveScene(s); } };
			_leave = (s, m) => { if (m == LoadSceneMode.Additive) { SceneManager.SetActiveScene(_active); } };
		}

		public override void Dispose()
		{
			SceneManager.sceneLoaded -= _enter;
			SceneManager.sceneLoaded -= _leave;
			base.Dispose();
		}

		static JoggernautsLevelManager Lm(int team) => JoggernautsLevelManager.GetInstanceForTeam(team);

		[Fact]
		public void EachTeamRunsItsOwnLevelCopyADeathReloadsOnlyItAndCompletionGoesToTheDecksNextLevel()
		{
			SceneManager.sceneLoaded += _enter;
			using var level = new LevelFixture(players: 2, load: false);
			SceneManager.sceneLoaded += _leave;
			level.Save.currentMode = GameMode.TeamVersusTeam;
			JoggernautsTeam team1 = level.GameManager.GetTeamAtIndex(1);
			// Joysticks 2 and 3 join team 1 as Player3 and Player4.
			for (int i = 2; i < 4; i++)
			{
				Rewired.ReInput.controllers.ConnectJoystick("Xbox Controller", i);
				team1.AddMemberForJoystick(i, JoystickType.ProOrPC, "Player" + (i + 1));
			}
			team1.FinalizeJoystickMemberAssignments();
			PersistentSingleton<JoggernautsDeckData>.Instance.decks = new[]
			{
				new JoggernautsDeck { levels = new[] { LevelID.W1_0102 } },
				new JoggernautsDeck { levels = new[] { LevelID.W1_0101, LevelID.W1_0102 } },
			};

			// the deck screen: the second deck chosen, its first level loads through the loading screen
			SceneManager.sceneLoaded += BuildLoadingScreen;
			Open(SceneName.Shared140_deck);
			NewEventSystem();
			// Deck 1 lists W1_0101 then W1_0102, so W1_0101 is played and W1_0102 comes next.
			Scene<MenuDeckManager>().ButtonPressedDeck(1);

			// Two builds, one for each team's copy.
			Assert.True(EngineLoop.RunUntil(() => level.Builds == 2 && Lm(1) != null, 300));
			EngineLoop.Frames(30);
			JoggernautsLevelManager lm0 = Lm(0), lm1 = Lm(1);
			Assert.Equal(2, SceneManager.sceneCount);
			Assert.NotEqual(lm0.gameObject.scene, lm1.gameObject.scene);
			Assert.Equal(level.SceneName, lm1.gameObject.scene.name);
			Assert.Same(level.Team, lm0.Team);
			Assert.Same(team1, lm1.Team);
			Assert.Same(TeamPlaySession.Teams[1], lm1.TeamSession);
			Assert.Equal(new[] { "Player3", "Player4" }, lm1.Players.Select(p => p.PlayerID));
			Assert.Equal(2, lm1.CurrentSpawnedAndAliveCount);

			// a team losing its last heart gets its own copy loaded again, started at once; the other runs on
			foreach (int team in new[] { 1, 0 })
			{
				JoggernautsLevelManager dying = Lm(team), other = Lm(1 - team);
				Scene otherScene = other.gameObject.scene;
				int builds = level.Builds;
				// With one life left, killing every player is the team's last death.
				dying.Lives = 1;
				foreach (JoggernautsPlayableCharacter p in dying.Players.ToArray()) { dying.KillPlayer(p); }
				Assert.True(EngineLoop.RunUntil(() => level.Builds == builds + 1 && Lm(team) != null && Lm(team).CurrentSpawnedAndAliveCount == 2, 200));
				// The dying manager's object has been destroyed, so Unity's equality reports it as
				// null; the other copy keeps its scene and its manager.
				Assert.True(dying == null && other != null && other.gameObject.scene == otherScene && Lm(1 - team) == other);
				Assert.Equal(2, SceneManager.sceneCount);
				Assert.Same(level.GameManager.GetTeamAtIndex(team), Lm(team).Team);
			}

			// completing the level goes to the deck's next level
			var end = LevelFixture.Obj("LevelCompleted", Lm(0).transform, typeof(BoxCollider2D), typeof(JoggernautsLevelCompleted));
			end.SendMessage("OnTriggerEnter2D", Lm(0).Players[0].GetComponent<Collider2D>());
			Assert.Equal(LevelID.W1_0102, level.Save.currentLevelID);
			Assert.Equal(JoggernautsStoryInfo.LevelLookup[LevelID.W1_0102].sceneName, JoggernautsSceneManager.SceneToLoad);
			EngineLoop.Frame();
			Assert.Equal(JoggernautsSceneManager.LoadingSceneName, SceneManager.GetActiveScene().name);
			Assert.Empty(EngineLoop.Errors);
		}
	}
}
