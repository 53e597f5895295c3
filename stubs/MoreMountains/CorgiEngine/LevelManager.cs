// Stand-in for the Corgi Engine's LevelManager (not the real library): the level start's order of hooks, the bounds and the players; the game's level manager fills the hooks.
using System;
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;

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

		protected virtual void Initialization() { }

		public virtual void Update()
		{
		}

		/// <summary>
		/// Empty and never called in this stub, so Players stays empty and Start takes the
		/// SpawnMultipleCharacters branch; the engine's LevelManager calls it on Awake to fill
		/// Players from PlayerPrefabs.
		/// </summary>
		protected virtual void InstantiatePlayableCharacters() { }

		protected virtual void LevelGUIStart() { }

		protected virtual void CheckpointAssignment() { }

		public virtual void SetCurrentCheckpoint(CheckPoint newCheckPoint) { }

		protected virtual void SpawnSingleCharacter() { }

		protected virtual void SpawnMultipleCharacters() { }

		public virtual void KillPlayer(Character player) { }

		protected virtual IEnumerator SoloModeRestart() { yield break; }

		protected virtual IEnumerator GotoLevelCo(string levelName) { yield break; }

		public virtual void FreezeCharacters() { }

		public virtual void UnFreezeCharacters() { }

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
