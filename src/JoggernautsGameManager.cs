/*
 * Extends the engine game manager so the game can be paused for several reasons at once, held as a
 * set of PauseType. Game time stops when the first reason is added and resumes only when the set
 * is empty. Pause() toggles the User reason, and SetNonUserPause adds or removes the others,
 * hiding or showing the user pause menu as reasons stack. The class also holds the two teams, four
 * equipped backpack slots and level flags. BeforeEnterLevel and BeforeLeaveLevel set these flags,
 * and they decide whether Update listens for the pause button and whether character pause is
 * toggled.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;
using UnityEngine.EventSystems;
using DalviBex.Joggernauts;

namespace DalviBex.Joggernauts
{
	[AddComponentMenu("Joggernauts/Game Manager")]
	public class JoggernautsGameManager : GameManager
	{
		protected JoggernautsTeam[] _teams;

		/// <summary>
		/// Casts the base singleton, so the engine's Instance must be this subclass.
		/// </summary>
		public static JoggernautsGameManager JogInstance { get => (JoggernautsGameManager)Instance; }
		public static bool HasInstance { get => _instance != null; }
		
		public bool InTutorialPostIntro { get; set; }
		public bool InTutorialGotCheckpoint { get; set; }
		
		public bool NewLoadIntoLevel { get; set; }
		public bool InALevel { get; protected set; }
		
		public bool InTeamVersusTeam { get => MenuPersistentData.IsTVT; }
		
		public bool TestingLevelInEditor { get; set; }
		
		public uint orbsWalletMax = 250;
		
		protected HashSet<PauseType> _pauseState = new HashSet<PauseType>();
		
		public SlotAbilityType[] EquippedBackpacks { get; protected set; }
		
		
		protected override void Awake()
		{
			base.Awake();
			// Only the instance that survives as the singleton builds its teams.
			if (this == _instance)
			{
				ResetTeams();
			}
		}
		
		public virtual void ResetTeams()
		{
			_teams = new JoggernautsTeam[]{new JoggernautsTeam(), new JoggernautsTeam()};
			
			ClearEquippedBackpacks();
		}
		
		public virtual JoggernautsTeam GetTeamAtIndex(int index)
		{
			// While attract mode exists, its team is returned for every index.
			if (AttractModeManager.HasInstance)
			{
				return AttractModeManager.Instance.GetTeam();
			}
			else
			{
				return _teams[index];
			}
		}
		
		/// <summary>
		/// pnum is 1-based: pnum 1 writes slot 0. The array has four slots, so pnum runs from 1 to
		/// 4.
		/// </summary>
		public virtual void PlayerEquippedBackpack(uint pnum, SlotAbilityType type)
		{
			if (pnum == 0)
			{
				Debug.LogError("Expecting index1 pnum as first argument, got a zero instead");
			}
			
			EquippedBackpacks[pnum - 1] = type;
		}
		
		protected virtual void ClearEquippedBackpacks()
		{
			EquippedBackpacks = new SlotAbilityType[4];
		}
		
		public virtual void Update()
		{
			// The system player's Pause or UICancel press toggles pause, but only inside a level
			// and outside attract mode.
			if (InALevel && !AttractModeManager.HasInstance && JoggernautsJoystickManager.SystemPauseUnpausePressed())
			{
				// note: ensures we give up menu to joystick the paused us
				if (!Paused)
				{
					// Before pausing from a running state, menu control goes to Rewired player id
					// 0.
					JoggernautsJoystickManager.Instance.GiveMenuControlToRewiredPlayerId(0);
				}
				
				Pause();
			}
		}
		
		public virtual void SetNonUserPause(PauseType pauseType, bool pauseState)
		{	
			if (pauseType == PauseType.User)
			{
				Debug.LogError("SetNonUserPause() is not for PauseType.User... use Pause()");
				return;
			}
			
			// Adding a reason already in the set, or removing one that is absent, does nothing.
			if (pauseState && !_pauseState.Contains(pauseType))
			{
				_pauseState.Add(pauseType);
				SetPauseGame(true);
				
				// state change for ui
				if (InUserPause() && !InTeamVersusTeam)
				{
					JoggernautsLevelManager.GetSingleInstance().JogGUIManager.HideUserPause();
				}
			}
			else if (!pauseState && _pauseState.Contains(pauseType))
			{
				_pauseState.Remove(pauseType);
				
				// Game time resumes only when the last reason leaves.
				if (_pauseState.Count == 0)
				{
					SetPauseGame(false);
				}
				else // state change for ui
				{
					if (InUserPause() && !InTeamVersusTeam)
					{
						JoggernautsLevelManager.GetSingleInstance().JogGUIManager.ShowUserPause();
					}
				}
			}
		}
		
		protected virtual bool InNonUserPause()
		{
			// The set holds distinct reasons, so a count above 1 means at least one non-User
			// reason. A count of 1 counts only when that one is not User.
			return (_pauseState.Count > 1) || ((_pauseState.Count == 1) && !InUserPause());
		}
		
		public virtual bool InUserPause()
		{
			return _pauseState.Contains(PauseType.User);
		}
		
		protected virtual void SetPauseGame(bool pause)
		{
			if (pause)
			{
				GameManager.Instance.ResetTimeScale();
				GameManager.Instance.SetTimeScale(0f);
				GameManager.Instance.Paused = true;
				
				Cursor.visible = true;
			}
			else
			{
				// ClearPause also drops the User reason and hides the cursor.
				ClearPause();
			}
			
			
			// Every level manager is toggled on each pause change in either direction, so
			// character pause follows the game's pause.
			if (InALevel)
			{
				GameObject[] levels = JoggernautsLevelManager.GetAllInstances();
				foreach (GameObject level in levels)
				{
					level.GetComponent<JoggernautsLevelManager>().ToggleCharacterPause();
				}
			}
		}
		
		public virtual void ClearPause()
		{
			GameManager.Instance.ResetTimeScale();
			GameManager.Instance.Paused = false;
			
			_pauseState.Remove(PauseType.User);
			
			Cursor.visible = false;
		}
		
		public override void Pause()
		{
			// A user pause request is ignored while any non-User reason holds the game, or while
			// the single level is in its end state outside team-versus-team.
			if (InNonUserPause())
			{
				return;
			}

			if (!InTeamVersusTeam && JoggernautsLevelManager.GetSingleInstance().InEnd)
			{
				return;
			}
			
			// A positive time scale means running, so the call pauses; otherwise it resumes, and
			// SetPauseGame(false) clears the pause through ClearPause.
			if (Time.timeScale > 0f)
			{
				_pauseState.Add(PauseType.User);
				SetPauseGame(true);
				
				if (!InTeamVersusTeam)
				{
					JoggernautsLevelManager.GetSingleInstance().JogGUIManager.ShowUserPause();
				}
			}
			else
			{
				_pauseState.Remove(PauseType.User);
				SetPauseGame(false);
				
				if (!InTeamVersusTeam)
				{
					JoggernautsLevelManager.GetSingleInstance().JogGUIManager.HideUserPause();
				}
			}
		}
		
		public override void UnPause()
		{
			Debug.LogWarning("Why are you calling UnPause? You probably should not be?");
			
			if (InNonUserPause())
			{
				return;
			}
			if (!GameManager.Instance.Paused)
			{
				return;
			}
			Pause();
		}
		
		public virtual void SetTimeScale(float newTimeScale, bool saveAsReset)
		{
			// With saveAsReset the new scale becomes the saved value; without it, the old scale is
			// saved. Example: at scale 1, SetTimeScale(0.5f, false) saves 1 and runs at 0.5.
			_savedTimeScale = saveAsReset ? newTimeScale : Time.timeScale;
			Time.timeScale = newTimeScale;
		}
		
		public virtual void BeforeLeaveLevel()
		{
			if (!InALevel)
			{
				return;
			}
			
			if (!InTeamVersusTeam)
			{
				MusicManAger.JogInstance.StopBackgroundMusic();
			}
			InALevel = false;
		}
		
		public virtual void BeforeEnterLevel()
		{
			// Tutorial flags restart on every level entry.
			InTutorialPostIntro = false;
			InTutorialGotCheckpoint = false;
			
			NewLoadIntoLevel = true;
			InALevel = true;
		}
	}
}
