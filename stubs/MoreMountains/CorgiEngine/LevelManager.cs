// Stand-in for the Corgi Engine's LevelManager (not the real library): instantiates the player prefabs, spawns them at the checkpoint, keeps the level bounds.
using System;
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MoreMountains.CorgiEngine
{
	public class LevelManager : Singleton<LevelManager>
	{
		public Character[] PlayerPrefabs;
		public bool AutoAttributePlayerIDs = true;
		public Bounds LevelBounds = new Bounds(Vector3.zero, Vector3.one * 10);
		public float IntroFadeDuration = 1f;
		public float RespawnDelay = 2f;

		public List<Character> Players { get; protected set; } = new List<Character>();
		public CheckPoint CurrentCheckPoint { get; protected set; }

		protected DateTime _started;

		protected override void Awake()
		{
			base.Awake();
			InstantiatePlayableCharacters();
		}

		public virtual void Start()
		{
			Initialization();
			LevelGUIStart();
			CheckpointAssignment();
			if (Players.Count == 1)
			{
				SpawnSingleCharacter();
			}
			else
			{
				SpawnMultipleCharacters();
			}
		}

		protected virtual void Initialization()
		{
			_started = DateTime.UtcNow;
		}

		public virtual void Update()
		{
		}

		/// One instance of each prefab, at the level manager's position, named after its prefab.
		protected virtual void InstantiatePlayableCharacters()
		{
			Players = new List<Character>();
			if (PlayerPrefabs == null)
			{
				return;
			}
			foreach (Character prefab in PlayerPrefabs)
			{
				Character newPlayer = Instantiate(prefab, transform.position, Quaternion.identity);
				newPlayer.name = prefab.name;
				Players.Add(newPlayer);
				if (AutoAttributePlayerIDs)
				{
					newPlayer.SetPlayerID("Player" + Players.Count);
				}
			}
		}

		protected virtual void LevelGUIStart()
		{
			GUIManager gui = FindObjectOfType<GUIManager>();
			if (gui != null)
			{
				gui.SetLevelName(SceneManager.GetActiveScene().name);
				if (IntroFadeDuration > 0f)
				{
					gui.FaderOn(false, IntroFadeDuration);
				}
			}
		}

		/// The first checkpoint in the scene, unless one was set.
		protected virtual void CheckpointAssignment()
		{
			if (CurrentCheckPoint == null)
			{
				CurrentCheckPoint = FindObjectOfType<CheckPoint>();
			}
		}

		public virtual void SetCurrentCheckpoint(CheckPoint newCheckPoint)
		{
			CurrentCheckPoint = newCheckPoint;
		}

		protected virtual void SpawnSingleCharacter()
		{
			SpawnMultipleCharacters();
		}

		/// Each player respawns at the current checkpoint, or at the level manager without one.
		protected virtual void SpawnMultipleCharacters()
		{
			foreach (Character player in Players)
			{
				if (CurrentCheckPoint != null)
				{
					CurrentCheckPoint.SpawnPlayer(player);
				}
				else
				{
					player.RespawnAt(transform, Character.FacingDirections.Right);
				}
			}
		}

		public virtual void KillPlayer(Character player)
		{
			Health health = player.GetComponent<Health>();
			if (health != null)
			{
				health.Kill();
			}
			else
			{
				player.ConditionState.ChangeState(CharacterStates.CharacterConditions.Dead);
			}
			StartCoroutine(SoloModeRestart());
		}

		/// After RespawnDelay, every player respawns.
		protected virtual IEnumerator SoloModeRestart()
		{
			yield return new WaitForSeconds(RespawnDelay);
			SpawnMultipleCharacters();
		}

		protected virtual IEnumerator GotoLevelCo(string levelName)
		{
			yield return null;
			SceneManager.LoadScene(levelName);
		}

		public virtual void FreezeCharacters()
		{
			foreach (Character player in Players)
			{
				player.Freeze();
			}
		}

		public virtual void UnFreezeCharacters()
		{
			foreach (Character player in Players)
			{
				player.UnFreeze();
			}
		}

		/// Pauses or unpauses each player's CharacterPause to match GameManager.Paused.
		public virtual void ToggleCharacterPause()
		{
			foreach (Character player in Players)
			{
				CharacterPause characterPause = player.GetComponent<CharacterPause>();
				if (characterPause == null)
				{
					continue;
				}
				if (GameManager.Instance.Paused)
				{
					characterPause.PauseCharacter();
				}
				else
				{
					characterPause.UnPauseCharacter();
				}
			}
		}
	}
}
