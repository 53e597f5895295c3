/*
 * Runs one team's level in a Corgi Engine level scene. Awake picks the team, builds its characters
 * from the members' prefabs, and chooses either the level start or a saved checkpoint as the spawn
 * point; Start then syncs the camera and HUD. Living characters sit in a front-to-back queue (pq)
 * indexed by order, and every character is also indexed by pnum in playerChars. KillPlayer, TagIn
 * and RemoveFromQueue keep both arrays in step, and dead players' pnums wait on a stack until
 * Update finds a spot where a hidden tester character survives. Orbs, trophies, unlocks and the
 * checkpoint x live in the shared TeamPlaySession, so values written before RestartLevel reloads
 * the scene are read back by the next Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine.SceneManagement;

namespace DalviBex.Joggernauts
{    
	/// <summary>
	/// Implements IHandlesJoystickAssertFailure so the joystick manager can route controller
	/// failures to this object while it is enabled.
	/// </summary>
	[AddComponentMenu("Joggernauts/Level Manager")]
	public class JoggernautsLevelManager : LevelManager, IHandlesJoystickAssertFailure
	{
		/// <summary>
		/// Assigned as a prefab, then replaced in Awake by an instance parented under this object.
		/// SpawnDeadPlayerIfSafe places it where a respawn would go and simulates it to test the
		/// spot before a real player is spawned there.
		/// </summary>
		public JoggernautsPlayableCharacter		spawnTester;
		public bool								isTutorial;
		/// <summary>
		/// Awake looks for a child named "SpawnPoint" under this object and uses it when no
		/// checkpoint applies.
		/// </summary>
		public GameObject						levelStart;
		public GameObject						levelEnd;
		/// <summary>
		/// Awake matches these droids against TeamSession.spawnCheckPointX by exact x position, so
		/// a saved checkpoint is found only if a droid sits at exactly the x that SaveCheckpoint
		/// stored.
		/// </summary>
		public GameObject[]						checkPointDroids;

		[Header("FMOD")]
		[FMODUnity.EventRef]
		public string							backgroundMusicEvent;

		public JoggernautsCameraController 	JogCameraController { get; set; }
		/// <summary>
		/// Assigned from outside this class. Start, SpawnPlayer and the orb methods use it without
		/// a null check, so it has to be set before they run; only the Lives setter tolerates null.
		/// </summary>
		public JoggernautsGUIManager		JogGUIManager { get; set; }

		public int									TeamIndex { get; protected set; }
		public JoggernautsTeam						Team { get; protected set; }
		/// <summary>
		/// Entry of TeamPlaySession.Teams chosen by AssignTeam with the same index as Team. It
		/// holds the per-team progress that must survive a reload.
		/// </summary>
		public TeamPlaySession						TeamSession { get; protected set; }		

		/// <summary>
		/// Set by other code. Update consumes it only while the game is not paused, calling
		/// RefreshPlayers, which clears the flag.
		/// </summary>
		public bool RequestRefreshPlayers { get; set; }

		// Count things
		public int Lives 
		{ 
			get { return _lives; }
			set
			{
				_lives = value;
				if (_lives > maxLives) 
				{ 
					_lives = maxLives; 
				}
				
				if (JogGUIManager != null)
				{
					JogGUIManager.heartsHUD.UpdateHearts(_lives, maxLives, CurrentSpawnedAndAliveCount <= 1);
				}
			}
		}

		/// <summary>
		/// Overwritten in Awake by the story modifiers' heart count when a save slot is active.
		/// </summary>
		public int maxLives = 5;
		public int NumLevelPlayerChars	{ get; protected set; }
		/// <summary>
		/// Sized 5 so a pnum can index it directly.
		/// </summary>
		public bool[] LevelPnumIsPresent { get; protected set; }

		/// <summary>
		/// One pending switch request. The next Update calls SwitchToFront on it and then clears
		/// it.
		/// </summary>
		public JoggernautsPlayableCharacter Switcher { get; set; }
		public bool SomebodyDidSwitch { get; protected set; }

		/// <summary>
		/// Counts spawned non-tester characters. SpawnPlayer increments it and RemoveFromQueue
		/// decrements it.
		/// </summary>
		public int CurrentSpawnedAndAliveCount { get; protected set; }

		// Ending-related
		public bool InBonus { get; set; }
		public bool InEnd { get; set; }

		/// <summary>
		/// pq is indexed by spawn order: slot 0 is the front character whose x the others line up
		/// behind. playerChars is indexed by pnum and is the lookup used when a queued pnum
		/// respawns.
		/// </summary>
		[HideInInspector] public JoggernautsPlayableCharacter[] pq = new JoggernautsPlayableCharacter[4];
		[HideInInspector] public JoggernautsPlayableCharacter[] playerChars = new JoggernautsPlayableCharacter[5];
		
		// Spawn queue and temp data
		protected Stack<uint>				_pnumsAwaitingSpawn = new Stack<uint>();
		protected int						_lives = 1;
		protected Transform					_spawnPoint;
		/// <summary>
		/// Guards RestartLevel, QuitLevelBeforeComplete and OnLevelCompleted so that only the first
		/// of them in this instance starts a scene change.
		/// </summary>
		protected bool						_isLeavingOrRestartingLevel = false;
		/// <summary>
		/// Frame countdown before the next respawn attempt, decremented in Update.
		/// </summary>
		protected int						_updatesUntilSpawn;
		protected CheckPointDroid			_usedCheckPointDroid;

		// Keep temp instances around
		protected static GameObject[]		_tempInstances;
		protected static int				_lastInstancesFrame;

		public bool autoSpawn = true;
		
		/// <summary>
		/// The order inside Awake matters. The team must be assigned before the prefab list is
		/// built from it, TeamSession must exist before OnNewLoadIntoLevel, and that method must
		/// run before the checkpoint lookup reads spawnCheckPointX.
		/// </summary>
		protected override void Awake()
		{
			// -1 marks "no team yet" until AssignTeam runs. It is visible in Start's log.
			TeamIndex = -1;

			// Hook up camera
			JogCameraController = JoggernautsCameraController.GetInstanceInSameSceneAs(gameObject);

			LevelPnumIsPresent = new bool[5];

			// Add our own spawn tester
			spawnTester = Instantiate(spawnTester, new Vector3(0, 0), Quaternion.identity, transform);
			spawnTester.IsTester = true;
			spawnTester.LevelManager = this;
			spawnTester.Team = Team;

			// Initialize & configure things...
			if (MenuPersistentData.Instance.CurrentSaveIndex >= 0) // We're on Story Mode
			{
				JoggernautsSaveModifiersValuesData modifiersData = MenuPersistentData.Instance.CurrentModifiersData().GetCurrentValues();
				maxLives = modifiersData.numberOfHearts;
				JoggernautsGameManager.JogInstance.SetTimeScale(modifiersData.gameSpeed, true);
			}
			// Set after the modifiers are applied, so the level starts with full hearts.
			Lives = maxLives;

			if (JoggernautsGameManager.JogInstance.InTeamVersusTeam)
			{
				AssignTeam(JoggernautsTeamVsTeamManager.Instance.GetTeamForSceneAtLoad(gameObject.scene));
			}
			else
			{
				AssignTeam(0);
			}
			
			// Forced false, so the branch below always runs and the team data supplies prefabs,
			// pnums and input names.
			AutoAttributePlayerIDs = false;
			if (!AutoAttributePlayerIDs)
			{
				if (Team.ActiveMembersCount() > 0)
				{
					// Takes the first playerCount entries of teamMembers as the prefab list, in
					// order.
					int playerCount = Team.ActiveMembersCount();
					PlayerPrefabs = new Character[playerCount];
					for (int i = 0; i < playerCount; i++)
					{
						PlayerPrefabs[i] = Team.teamMembers[i].characterPrefab;
					}
				}
				else 
				{
					Debug.LogWarning("Level running with no active team members!");
					// Returning here leaves Players empty and no spawn point chosen.
					// RefreshPlayers restarts the level when it finds Players empty.
					Players = new List<Character>();
					return;

				}
			}
			InstantiatePlayableCharacters();
			// Upper bound for GetSpawnOrder's search through pq.
			NumLevelPlayerChars = Players.Count;

			// Configure new level load
			OnNewLoadIntoLevel();
			// A value of 0 means no checkpoint. The comparison is an exact float match with the
			// droid's x, which is the same transform value SaveCheckpoint stored.
			if (TeamSession.spawnCheckPointX != 0)
			{
				foreach (GameObject checkPointDroid in checkPointDroids)
				{
					if (checkPointDroid.transform.position.x == TeamSession.spawnCheckPointX)
					{
						_usedCheckPointDroid = checkPointDroid.GetComponent<CheckPointDroid>();
						break;
					}
				}

				if (_usedCheckPointDroid == null)
				{
					Debug.LogError("We had a SpawnCheckPointX but did NOT find a corresponding checkpoint");
				}
			}

			// With no checkpoint, the level start's spawn point is used and all session progress
			// is cleared. With one, the droid's spawn point is activated and only post-checkpoint
			// state is cleared.
			if (_usedCheckPointDroid == null)
			{
				_spawnPoint = levelStart.transform.Find("SpawnPoint");
				TeamSession.ClearAll();
			}
			else
			{
				_spawnPoint = _usedCheckPointDroid.spawnPoint;
  				_spawnPoint.gameObject.SetActive(true);
				TeamSession.ClearPostCheckPoint();
			}
		}		

		/// <summary>
		/// Runs after Awake. When spawning at a checkpoint, the camera is placed so the spawn point
		/// is 2 units left of its x at the same height. The HUDs are then seeded from the hearts
		/// and the session.
		/// </summary>
		public override void Start()
		{
			Debug.Log("JoggernautsLevelManager Start() called when TeamIndex == " + TeamIndex);

			base.Start();

			if (_usedCheckPointDroid != null)
			{
				_usedCheckPointDroid.Activate();

				Vector3 cameraPos = JogCameraController.transform.position;
				cameraPos.x = _spawnPoint.position.x + 2.0f;
				cameraPos.y = _spawnPoint.position.y;
				JogCameraController.SetCameraPosPreserveParallax(cameraPos, true);
			}
			
			JogGUIManager.heartsHUD.UpdateHearts(_lives, maxLives, false);
			JogGUIManager.orbsHUD.SetStartingCount(TeamSession.orbsCount);
			UpdateTrophyAndCharHUD();

			MenuTeamConfigInLevel.HideIfWaiting();
		}
		
		/// <summary>
		/// Replaces the base initialization entirely; only the start time is recorded.
		/// </summary>
		protected override void Initialization()
		{
			_started = System.DateTime.UtcNow;
		}

		/// <summary>
		/// Team and TeamSession are looked up with the same index so they always stay paired.
		/// </summary>
		public virtual void AssignTeam(int index)
		{
			Debug.Log("AssignTeam() called for " + index);
			
			TeamIndex = index;
			Team = JoggernautsGameManager.JogInstance.GetTeamAtIndex(TeamIndex);
			TeamSession = TeamPlaySession.Teams[TeamIndex];
		}

		/// <summary>
		/// Consumes the game manager's one-shot NewLoadIntoLevel flag. When the flag is already
		/// false, session orbs and the checkpoint are left as they are.
		/// </summary>
		protected void OnNewLoadIntoLevel()
		{
			if (!JoggernautsGameManager.JogInstance.NewLoadIntoLevel) { return; }
			
			JoggernautsGameManager.JogInstance.NewLoadIntoLevel = false;

			if (!JoggernautsGameManager.JogInstance.InTeamVersusTeam)
			{
				// Outside team-versus-team, the orb count is reloaded from the save.
				TeamSession.orbsCount = MenuPersistentData.Instance.CurrentSaveOrbCount();
			}

			TeamSession.spawnCheckPointX = 0.0f;
			TeamSession.bonusHack = false;

			if (!JoggernautsGameManager.JogInstance.InTeamVersusTeam) 
			{
				StartBgMusic();
			}
		}

		/// <summary>
		/// Becomes the current handler first, then flushes any joystick asserts that were deferred
		/// while no handler was set.
		/// </summary>
		public virtual void RegisterHandlingOnEnable()
		{
			JoggernautsJoystickManager.Instance.CurrentFailureHandler = this;
			JoggernautsJoystickManager.Instance.DoAnyDelayedJoystickAsserts();
		}

		/// <summary>
		/// Clears the registration only if it still points here, so a handler registered by another
		/// object afterwards is kept.
		/// </summary>
		public virtual void DeregisterHandlingOnDisable()
		{
			if (JoggernautsJoystickManager.Instance.CurrentFailureHandler == this)
			{
				JoggernautsJoystickManager.Instance.CurrentFailureHandler = null;
			}
		}

		/// <summary>
		/// When an attract-mode manager exists, the assert is deferred and any running demo is
		/// exited. Otherwise the in-level team configuration menu is shown.
		/// </summary>
		public virtual void HandleJoystickAssertFailure()
		{
			if (AttractModeManager.HasInstance)
			{
				JoggernautsJoystickManager.Instance.RegisterDelayedJoystickAssert();

				if (AttractModeManager.IsAttracting)
				{	
					// Force exit
					AttractModeManager.Instance.Exit();
				}
			}
			else
			{
				MenuTeamConfigInLevel.Show(true);
			}
		}

		protected virtual void StartBgMusic()
		{
			MusicManAger.JogInstance.StartBackgroundMusicEvent(backgroundMusicEvent);
		}

		/// <summary>
		/// The last argument is true when the level hides a character and that character is either
		/// already unlocked in the save or was unlocked during this session.
		/// </summary>
		protected void UpdateTrophyAndCharHUD()
		{
			Level level = MenuPersistentData.Instance.GetCurrentLevel();
			JoggernautsSaveCharacterUnlockData charData = MenuPersistentData.Instance.CurrentCharacterUnlockData();

			JogGUIManager.trophiesHUD.UpdateList(
				TeamSession.goldTrophyA, TeamSession.goldTrophyB, TeamSession.secretTrophyA, TeamSession.secretTrophyB,
				level.trophyStoryLevel, 
				level.hiddenCharacter != CharacterID.C_None, level.hiddenCharacter != CharacterID.C_None && 
                    (charData.HasUnlockedCharacter(level.hiddenCharacter) || TeamSession.unlockedCharacterID != CharacterID.C_None));
		}

		/// <summary>
		/// SomebodyDidSwitch is reset every Update, so it reads true only during the frame in which
		/// a switch happened.
		/// </summary>
		public override void Update()
		{
			base.Update();

			SomebodyDidSwitch = false;

			if (Switcher)
			{
				SomebodyDidSwitch = Switcher.SwitchToFront();
				Switcher = null;
			}

			// See if we're ready to respawn next
			if (Time.deltaTime > 0f && _pnumsAwaitingSpawn.Count > 0)
			{
				if (_updatesUntilSpawn-- <= 0) 
				{
					SpawnDeadPlayerIfSafe(_pnumsAwaitingSpawn.Pop());
				} 
			}

			// Refreshing waits until the game is unpaused.
			if (!JoggernautsGameManager.JogInstance.Paused && RequestRefreshPlayers)
			{
				RefreshPlayers();
			}
		}

		/// <summary>
		/// Only the droid's x is stored, and Awake finds the droid again by that x after a reload.
		/// </summary>
		public virtual void SaveCheckpoint(CheckPointDroid checkPointDroid)
		{
			if (JoggernautsGameManager.JogInstance.InTutorialPostIntro)
			{
				JoggernautsGameManager.JogInstance.InTutorialGotCheckpoint = true;
			}
			TeamSession.spawnCheckPointX = checkPointDroid.transform.position.x;
		}

		/// <summary>
		/// Tests a respawn by spawning the tester at the slot the player would take and stepping it
		/// by hand. The frame budget is 45 frames at 60 fps, scaled to the current frame time: at
		/// 1/60 s it is 45, and at 1/30 s it is 22.
		/// </summary>
		protected virtual void SpawnDeadPlayerIfSafe(uint pnum)
		{
			int 	maxUpdatesBeforeTimeout = (int)(45 * (0.01666666678f / Time.deltaTime));
			int 	updatesLeft = maxUpdatesBeforeTimeout;

			spawnTester.pnum = pnum;
			spawnTester.Invincible = true;
			spawnTester.TesterAlive = true;
			spawnTester.TesterAttempt++;

			SpawnPlayer(spawnTester);
			// A y of exactly -9999 after SpawnPlayer counts as a failed placement.
			if (spawnTester.transform.position.y == -9999)
			{
				spawnTester.TesterAlive = false;
			}

			// The post-decrement check allows up to budget+1 steps. The loop stops early if
			// KillPlayer clears TesterAlive during ManualUpdate or if a checkable trigger blocks
			// the spawn.
			while (updatesLeft-- >= 0 && spawnTester.TesterAlive)
			{
				spawnTester.ManualUpdate();
				spawnTester.Controller.ManualUpdate();

				if (spawnTester.Controller.DidCheckableTriggerPreventSpawn())
				{
					spawnTester.TesterAlive = false;
				}
			}

			// Can't be airborne
			if (!spawnTester.Controller.State.IsGrounded)
			{
				spawnTester.TesterAlive = false;
			}

			// The tester is hidden again before any real spawn takes place.
			spawnTester.gameObject.SetActive(false);

			if (!spawnTester.TesterAlive || !spawnTester.Controller.State.IsGrounded)
			{
				// On failure the pnum goes back on the stack. The retry delay equals the steps
				// used: if the tester dies in its 10th step, updatesLeft ends at 34, so the delay
				// is 45-34=11.
				_pnumsAwaitingSpawn.Push(pnum);
				_updatesUntilSpawn = maxUpdatesBeforeTimeout - updatesLeft;
				Debug.Log("Respawn Fail " + (spawnTester.TesterAlive ? "1" : "0") + (spawnTester.Controller.State.IsGrounded ? "1" : "0") + " Next Try " + _updatesUntilSpawn);
			}
			else
			{
				// The tester was never written into pq, so the real player gets the same order,
				// and therefore the same x offset behind the front player, that the tester
				// checked. It also starts invincible.
				SpawnPlayer(playerChars[pnum]);
				playerChars[pnum].Invincible = true;
				Debug.Log("Respawn Success!");
			}
		}

		protected override void LevelGUIStart()
		{
			// The GUI shows the active scene's name as the level name.
			JogGUIManager.SetLevelName(SceneManager.GetActiveScene().name);

			if (IntroFadeDuration > 0f)
			{
				JogGUIManager.FaderOn(false, IntroFadeDuration);
			}
		}

		/// <summary>
		/// i counts from 1 to match the "PlayerN" naming, so team member i-1 supplies the pnum and
		/// input name. Each character is instantiated at the origin under this object.
		/// </summary>
		protected override void InstantiatePlayableCharacters()
		{
			Players = new List<Character>();

			if (PlayerPrefabs == null) { return; }

			int i = 1;
			foreach (Character prefab in PlayerPrefabs)
			{
				// we instantiate the player
				Character newPlayer = Instantiate(prefab, new Vector3(0, 0), Quaternion.identity, transform);
				newPlayer.name = prefab.name;
				Players.Add(newPlayer);

				uint pnum;
				string playerID;
				if (AutoAttributePlayerIDs)
				{
					pnum = (uint)i;
					playerID = "Player" + pnum;
				}
				else
				{
					// The team member's color enum is cast straight to the pnum.
					pnum = (uint)Team.teamMembers[i - 1].color; // 1-4
					playerID = Team.teamMembers[i - 1].rewiredPlayerInputName;
				}
				SetupInstantiatedPlayableCharacter((JoggernautsPlayableCharacter)newPlayer, pnum, playerID);

				i++;
			}
		}

		/// <summary>
		/// Keeps the character inactive until it is spawned. It is registered in LevelPnumIsPresent
		/// and playerChars under its pnum, so a later character set up with the same pnum, as TagIn
		/// does, replaces the earlier entry.
		/// </summary>
		protected virtual void SetupInstantiatedPlayableCharacter(JoggernautsPlayableCharacter playableCharacter, uint pnum, string playerID)
		{
			playableCharacter.LevelManager = this;
			playableCharacter.Team = Team;
			playableCharacter.gameObject.SetActive(false);

			playableCharacter.pnum = pnum;
			playableCharacter.SetPlayerID(playerID);

			playableCharacter.GetComponent<ReskinPlayableCharacter>().Reskin();
			LevelPnumIsPresent[pnum] = true;
			playerChars[pnum] = playableCharacter;
		}

		/// <summary>
		/// With no characters, restarts the level. Otherwise it re-applies input names to the first
		/// ActiveMembersCount characters and tags in a new prefab wherever a member's chosen
		/// character differs from the current one.
		/// </summary>
		protected virtual void RefreshPlayers()
		{
			RequestRefreshPlayers = false;

			if (Players.Count == 0)
			{
				RestartLevel();
				return;
			}

			int activeCount = Team.ActiveMembersCount();
			for (int i = 0; i < activeCount; i++)
			{
				JoggernautsPlayableCharacter playableChar = (JoggernautsPlayableCharacter)Players[i];
				JoggernautsTeamMember member = Team.MemberAtIndex(i);
				playableChar.SetPlayerID(member.rewiredPlayerInputName);
				
				if (playableChar.joggernautsCharacterID != member.character)
				{
					TagIn(playableChar, member.characterPrefab);
				}
			}
		}

		/// <summary>
		/// Does nothing in team-versus-team or when autoSpawn is off; LevelStartSpawnCharacters is
		/// public for spawning at another time.
		/// </summary>
		protected override void SpawnMultipleCharacters()
		{
			if (!autoSpawn || JoggernautsGameManager.JogInstance.InTeamVersusTeam)
			{
				return;
			}

			LevelStartSpawnCharacters();
		}

		/// <summary>
		/// Spawns are staggered by pnum: pnum 1 spawns at once and pnum 3 after 0.4 s. Because
		/// &amp;&amp; binds tighter than ||, input is blocked when in a tutorial before its
		/// post-intro phase, or whenever an attract-mode manager exists.
		/// </summary>
		public virtual void LevelStartSpawnCharacters()
		{
			foreach (JoggernautsPlayableCharacter player in Players)
			{
				if (isTutorial && !JoggernautsGameManager.JogInstance.InTutorialPostIntro 
					|| AttractModeManager.HasInstance)
				{
					player.PlayerInput.AcceptInput = false;

					if (AttractModeManager.HasInstance)
					{
						AttractModeManager.Instance.SavePlayerInput(player.PlayerInput);
					}
				}
				StartCoroutine(SpawnAfterDelay(player, 0.20f * (player.pnum - 1)));
			}

			if (AttractModeManager.HasInstance)
			{
				AttractModeManager.Instance.StartPlayback();
			}
		}

		/// <summary>
		/// The order is the first free pq slot. Only real characters are counted as alive and
		/// written into pq; the tester only receives a position.
		/// </summary>
		protected virtual void SpawnPlayer(JoggernautsPlayableCharacter player)
		{
			player.gameObject.SetActive(true);
			
			player.order = GetSpawnOrder();
			if (!player.IsTester)
			{
				CurrentSpawnedAndAliveCount++;

				JogGUIManager.heartsHUD.UpdateHearts(_lives, maxLives, CurrentSpawnedAndAliveCount <= 1);

				pq[player.order] = player;

				int prefabIndex = Players.IndexOf(player);
				// The hat value comes from the team member at this character's Players index. A
				// saved 5 becomes 6 when the team's WoLBoyPnum is set and belongs to another pnum,
				// and a saved 6 becomes 5 in the same way for WoLGirlPnum.
				int hatTech = Team.MemberAtIndex(prefabIndex).hatTech; // saved data
				if (hatTech > 0)
				{
					if (hatTech == 5 && Team.WoLBoyPnum != 0 && Team.WoLBoyPnum != player.pnum)
					{
						hatTech = 6;
					}
					else if (hatTech == 6 && Team.WoLGirlPnum != 0 && Team.WoLGirlPnum != player.pnum)
					{
						hatTech = 5;
					}
				}

				player.HatTech(hatTech);
			}
			
			// Moves the shared _spawnPoint before RespawnAt reads it, so each spawn depends on
			// where the previous one left it.
			SetSpawnPos(player);
			player.RespawnAt(_spawnPoint, Character.FacingDirections.Right);
		}

		/// <summary>
		/// Returns the first empty pq slot below NumLevelPlayerChars, or NumLevelPlayerChars if
		/// none is empty. Example: pq = [A, null, C] gives 1.
		/// </summary>
		public virtual uint GetSpawnOrder()
		{
			uint i = 0;
			for (; i < NumLevelPlayerChars; i++)
			{
				if (pq[i] == null) { break; }
			}

			return i;
		}

		/// <summary>
		/// For order above 0, x first resets to the front character's x and then moves 2.443 left
		/// per order step. Example: with the front at x=10, order 2 gives 10-4.886=5.114. Order 0
		/// leaves the point where it was.
		/// </summary>
		protected virtual void SetSpawnPos(JoggernautsPlayableCharacter player)
		{
			if (player.order != 0)
			{
				Vector3 currentPos = _spawnPoint.position;
				currentPos.x = pq[0].transform.position.x;
				_spawnPoint.position = currentPos;
			}

			float offsetFactor = 2.443f;
			_spawnPoint.Translate(-offsetFactor * player.order, 0, 0, Space.World); // order starts at 0...
			// For a tester behind the front, y starts at the front character's last ground height
			// and is then resolved onto the ground at the new x.
			if (player.IsTester && player.order != 0) 	// Make sure we pop onto the ground
			{
				Vector3 level0Pos = _spawnPoint.position;
				level0Pos.y = pq[0].Controller.LastGroundY;
				level0Pos = player.Controller.ResolveGroundY(level0Pos);
				_spawnPoint.position = level0Pos;
			}
		}

		public virtual IEnumerator SpawnAfterDelay(JoggernautsPlayableCharacter player, float delay)
		{
			// With a zero delay there is no yield, so the spawn happens in the frame the coroutine
			// starts.
			if (delay != 0) { yield return new WaitForSeconds(delay); }
			SpawnPlayer(player);
		}

		public virtual void FreezePlayers()
		{
			// Characters in the Dead state are skipped so they are not frozen.
			foreach (Character player in Players)
			{
				if (player.ConditionState.CurrentState != CharacterStates.CharacterConditions.Dead)
				{
					player.Freeze();
				}
			}
		}

		public virtual void UnFreezePlayers()
		{
			// Characters in the Dead state are skipped so they are not unfrozen.
			foreach (Character player in Players)
			{
				if (player.ConditionState.CurrentState != CharacterStates.CharacterConditions.Dead)
				{
					player.UnFreeze();
				}
			}
		}

		/// <summary>
		/// A tester death only clears TesterAlive, which ends the simulation loop in
		/// SpawnDeadPlayerIfSafe without costing a life.
		/// </summary>
		public override void KillPlayer(Character player)
		{
			JoggernautsPlayableCharacter jogPChar = (JoggernautsPlayableCharacter)player;

			if (jogPChar.IsTester)
			{
				jogPChar.TesterAlive = false;
				return;
			}

			Health playerHealth = jogPChar.GetComponent<Health>();
			if (playerHealth == null)
			{
				return;
			}

			// if the player isn't already dead
			if (jogPChar.ConditionState.CurrentState == CharacterStates.CharacterConditions.Normal)
			{
				// Removed from the queue before Lives changes, so the Lives setter's hearts update
				// already sees the reduced alive count.
				RemoveFromQueue(jogPChar);
				Lives--;
				if (isTutorial)
				{
					TutorialCoachSpeech.Instance.coachEmotionUnit.Express(">:[", 1f);
				}
				playerHealth.Kill();
				jogPChar.Controller.DoCrashEffect();
				jogPChar.Pindicate(PindicatorType.Dead, 2f, 5f);
				jogPChar.PlayDeathSfx();

				// RemovePlayer later decides between a respawn and a team death.
				StartCoroutine(RemovePlayer(jogPChar));
			}
		}

		/// <summary>
		/// Frees this character's slot. If it was the front, the first Normal character in slots 1
		/// to 3 is promoted and newPrimaryFrom records its old slot. Slots 1 to 3 are then rebuilt
		/// from playerChars by shifting every queued order down by that amount.
		/// </summary>
		public virtual void RemoveFromQueue(JoggernautsPlayableCharacter playerToRemove)
		{
			Debug.Log("RemoveFromQueue (pq[#]=null) player=" + playerToRemove.pnum + " order=" + playerToRemove.order + " frame=" + Time.frameCount);
			CurrentSpawnedAndAliveCount--;
			
			pq[playerToRemove.order] = null;
			if (Switcher == playerToRemove) { Switcher = null; }

			if (playerToRemove.order == 0)
			{
				// Assign new primary...
				JoggernautsPlayableCharacter newPrimary;
				// Stays 1 if nobody is promoted; pq[0] then stays null, which RemovePlayer treats
				// as no front character.
				uint newPrimaryFrom = 1;
				{
					uint i = 1;
					for (; i < pq.Length; i++)
					{
						newPrimary = pq[i];
						if (newPrimary && newPrimary.ConditionState.CurrentState == CharacterStates.CharacterConditions.Normal)
						{
							newPrimary.order = 0;
							pq[0] = newPrimary;
							newPrimaryFrom = i;

							newPrimary.Pindicate(PindicatorType.Swap, 0, 5);
							break;
						}
					}

					pq[1] = null;
					pq[2] = null;
					pq[3] = null;
				}

				// Re-order the queue...
				{
					JoggernautsPlayableCharacter otherPlayer;
					uint i = 1;
					// Walks the pnums 1 to 4 in playerChars. Example: pq=[A,B,C,D] and A dies, so
					// B is promoted from 1, C moves from 2 to 1 and D from 3 to 2. Only characters
					// still in the Normal state are written back into pq.
					for (; i <= pq.Length; i++)
					{
						otherPlayer = playerChars[i];
						if (otherPlayer)
						{
							uint prevOrder = otherPlayer.order;
							if (otherPlayer.order > 0)
							{
								otherPlayer.order -= newPrimaryFrom;
								if (otherPlayer.ConditionState.CurrentState == CharacterStates.CharacterConditions.Normal)
								{
									pq[otherPlayer.order] = otherPlayer;
								}
								Debug.Log("Re-ordering player=" + i + " from order=" + prevOrder + " to " + otherPlayer.order + (otherPlayer.ConditionState.CurrentState != CharacterStates.CharacterConditions.Normal ? " (Player is dead?)" : "") + " frame=" + Time.frameCount);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The lives and front-character check runs twice. It runs immediately so pending respawns
		/// are cleared and everyone freezes when the team is finished, and again after
		/// RespawnDelay, because a kill or a promotion during the wait can change the outcome.
		/// </summary>
		protected virtual IEnumerator RemovePlayer(Character player)
		{
			if (!(Lives > 0 && pq[0]))
			{
				_pnumsAwaitingSpawn.Clear();
				FreezePlayers();
			}

			yield return new WaitForSeconds(RespawnDelay);

			player.gameObject.SetActive(false);

			if (Lives > 0 && pq[0])
			{
				// The pnum is queued for SpawnDeadPlayerIfSafe, which spawns whichever character
				// playerChars holds for it at that time.
				_pnumsAwaitingSpawn.Push(((JoggernautsCharacter)player).pnum);
			}
			else
			{
				OnTeamDeath();
			}
		}

		/// <summary>
		/// Losing the whole team during a bonus section counts as completing the level; otherwise
		/// all backpacks are dropped and the level restarts.
		/// </summary>
		protected virtual void OnTeamDeath()
		{
			if (InBonus)
			{
				OnLevelCompleted();
			}
			else
			{ 
				LoseAllBackpacks();
				RestartLevel();
			}
		}

		protected virtual void LoseAllBackpacks()
		{
			for (int i = 0; i < Players.Count; i++)
			{
				((JoggernautsPlayableCharacter)Players[i]).SlotDrop();
			}
		}

		/// <summary>
		/// Replaces a character with a new instance of a prefab that keeps the same pnum and input
		/// name. When isUnlock is true, the unlock is recorded in the session so OnLevelCompleted
		/// can apply it to the team. The old character is lifted 18 units, made fully transparent
		/// and frozen.
		/// </summary>
		public virtual void TagIn(JoggernautsPlayableCharacter player, JoggernautsPlayableCharacter prefab, bool isUnlock = false)
		{
			int playerIndex = Players.IndexOf(player);
			if (isUnlock)
			{
				TeamSession.unlockedCharacterTeamIndex = playerIndex;
				TeamSession.unlockedCharacterID = prefab.joggernautsCharacterID;
				TeamSession.unlockedCharacterColor = (CharacterColor)player.pnum;
				TeamSession.unlockedCharacterPrefab = prefab;
			}

			RemoveFromQueue(player);

			// Switch Effect...
			CharacterAbilitySwitch chAbilitySwitch = player.GetComponent<CharacterAbilitySwitch>();
			chAbilitySwitch.SwitchEffect(true, false, false);

			player.transform.Translate(0, 18, 0, Space.World);
			player.Controller.Sprite.color = new Color(0,0,0,0);

			player.Freeze();
			JoggernautsPlayableCharacter newPlayer = Instantiate(prefab, new Vector3(0, 0), Quaternion.identity, transform);
			newPlayer.name = prefab.name;

			// This puts newPlayer into playerChars under the old pnum, so the pnum that
			// RemovePlayer pushes at the end spawns the new character. Lives is not reduced by a
			// tag-in.
			SetupInstantiatedPlayableCharacter(newPlayer, player.pnum, player.PlayerID);

			// Wildlife unlocks
			int hatTech = 0;
			// A new character that is not one of the two WoL characters gets hat 5 if its pnum is
			// the team's WoLBoyPnum or it replaces WoLBoy, or else hat 6 in the same way for
			// WoLGirl. The value is stored on the team member.
			if (newPlayer.joggernautsCharacterID != CharacterID.C_WoLBoy 
			    && newPlayer.joggernautsCharacterID != CharacterID.C_WoLGirl)
			{
				if (newPlayer.pnum == Team.WoLBoyPnum || player.joggernautsCharacterID == CharacterID.C_WoLBoy)
				{
					hatTech = 5;
				}
				else if (newPlayer.pnum == Team.WoLGirlPnum || player.joggernautsCharacterID == CharacterID.C_WoLGirl)
				{
					hatTech = 6;
				}
			}
			if (hatTech != 0)
			{
				Team.MemberAtIndex(playerIndex).hatTech = hatTech;
			}

			Players[playerIndex] = newPlayer;
			// The camera re-detects its targets after the swap in Players.
			JogCameraController.ReDetectTargets();
			
			UpdateTrophyAndCharHUD();
			StartCoroutine(RemovePlayer(player));
		}

		public virtual bool QualifiesForBonus()
		{
			// Both gold trophies are needed for the bonus.
			return TeamSession.goldTrophyA && TeamSession.goldTrophyB;
		}

		/// <summary>
		/// Sets one of the four session trophy flags and then refreshes the HUD.
		/// </summary>
		public virtual void GotTrophy(bool isA, bool isSecret)
		{
			if (isSecret)
			{
				if (isA)
				{
					TeamSession.secretTrophyA = true;
				}
				else
				{
					TeamSession.secretTrophyB = true;
				}
			}
			else
			{
				if (isA)
				{
					TeamSession.goldTrophyA = true;
				}
				else
				{
					TeamSession.goldTrophyB = true;
				}
			}

			UpdateTrophyAndCharHUD();
		}

		public virtual bool GotOrb(uint pnum)
		{
			// The wallet cap is a hard stop. Example: with orbsWalletMax 100 and 100 held, the orb
			// is refused and false is returned.
			if (TeamSession.orbsCount + 1 > JoggernautsGameManager.JogInstance.orbsWalletMax)
			{
				return false;
			}

			TeamSession.orbsCount++;
			JogGUIManager.orbsHUD.UpdateCount(TeamSession.orbsCount);

			return true;
		}
		
		public virtual bool SpendOrbs(int count)
		{
			// Counts of zero or less, and counts above the current total, are rejected, so there
			// is no partial spend.
			if (count <= 0 || count > TeamSession.orbsCount) { return false; }

			TeamSession.orbsCount -= count;
			JogGUIManager.orbsHUD.UpdateCount(TeamSession.orbsCount);

			return true;
		}

		/// <summary>
		/// Clears pending respawns and freezes everyone before reloading, so nothing spawns during
		/// the scene change. A team death is counted in the save. Team-versus-team reloads only
		/// this team's scene; otherwise the whole active scene is reloaded.
		/// </summary>
		public virtual void RestartLevel()
		{
			if (_isLeavingOrRestartingLevel) { return; }

			_pnumsAwaitingSpawn.Clear();
			FreezePlayers();

			_isLeavingOrRestartingLevel = true;

			MenuPersistentData.Instance.UpdateLevelSaveIncrementTeamDeaths();

			if (JoggernautsGameManager.JogInstance.InTeamVersusTeam)
			{
				JoggernautsTeamVsTeamManager.Instance.ReloadSceneForTeam(TeamIndex);
                return;
			}
			else
			{
				SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().name);
			}
		}

		/// <summary>
		/// Only Story mode has a quit route. Other modes log an error but still set the leaving
		/// flag.
		/// </summary>
		public void QuitLevelBeforeComplete()
		{
			if (_isLeavingOrRestartingLevel) { return; }

			_isLeavingOrRestartingLevel = true;

			switch (MenuPersistentData.Instance.currentMode)
			{
				case GameMode.Story:
				
				{
					MenuPersistentData.Instance.QuitCurrentLevelEarly();
					JoggernautsSceneManager.OpenOvermapScene();
				}
				break;

				default:
					Debug.LogError("OnLevelQuitBeforeComplete() called for a mode other than Story mode, and that mode's quit behavior has not been defined");
					break;
			}
		}

		/// <summary>
		/// In Story mode, any character unlocked this session is applied to its team member before
		/// saving. Save flags are read before CompleteCurrentLevelSave and checked again afterwards
		/// to detect what this run newly achieved.
		/// </summary>
		public virtual void OnLevelCompleted(bool bonusCompleted = false)
		{
			if (_isLeavingOrRestartingLevel) { return; }
			
			_isLeavingOrRestartingLevel = true;

			switch (MenuPersistentData.Instance.currentMode)
			{
				case GameMode.Story:
				{
					if (TeamSession.unlockedCharacterID != CharacterID.C_None)
					{
						Team.MoveMemberToCharacter(TeamSession.unlockedCharacterTeamIndex, TeamSession.unlockedCharacterID);
						Team.SetMemberPrefab(TeamSession.unlockedCharacterTeamIndex, TeamSession.unlockedCharacterPrefab);
					}

					// Read before saving, so the unlock screen shows only for a character this
					// save slot did not already have.
					bool showCharacterPostlevel = TeamSession.unlockedCharacterID != CharacterID.C_None &&
						!MenuPersistentData.Instance.CurrentSaveSlotHasUnlockedCharacter(TeamSession.unlockedCharacterID);

					Level currentLevel = MenuPersistentData.Instance.GetCurrentLevel();
					World currentWorld = JoggernautsStoryInfo.WorldLookup[currentLevel.worldIdentifier];
					LevelID lastLevelInWorld = currentWorld.GetLastLevel().identifier;
					bool isFinalLevelOfWorld = currentLevel.identifier == lastLevelInWorld;

					// The outro screens apply only to World3's last level and only until the save
					// records the outro as seen.
					bool showStoryLevelFinishedPostlevel = isFinalLevelOfWorld && currentWorld.identifier == WorldID.World3;
					showStoryLevelFinishedPostlevel = showStoryLevelFinishedPostlevel && !MenuPersistentData.Instance.CurrentSaveHasSeenOutro();

					bool alreadyHadWorld2 = MenuPersistentData.Instance.CurrentSaveHasUnlockedWorld2();
					bool alreadyHadWorld3 = MenuPersistentData.Instance.CurrentSaveHasUnlockedWorld3();
					bool alreadyHadAllGoldTrophies = MenuPersistentData.Instance.CurrentSaveHasAllGoldTrophies();
					bool alreadyHadAllSecretTrophies = MenuPersistentData.Instance.CurrentSaveHasAllSecretTrophies();
					bool alreadyHadAllBonusLevelsCompleted = MenuPersistentData.Instance.CurrentSaveHasAllBonusLevelsCompleted();

					bool hadAllBonusLevelsCompleted = MenuPersistentData.Instance.CurrentSaveHasAllBonusLevelsCompleted();

					MenuPersistentData.Instance.CompleteCurrentLevelSave(bonusCompleted, TeamSession.orbsCount,
						TeamSession.goldTrophyA, TeamSession.goldTrophyB,
						TeamSession.secretTrophyA, TeamSession.secretTrophyB,
						TeamSession.unlockedCharacterID);

					// Achievements
					if (currentLevel.identifier == LevelID.W1_0100)
					{
						Achievements.Unlock(AchName.ach_beat_tutorial);
					}
					else 
					{
						if (Team.IsSinglePlayer)
						{
							Achievements.Unlock(AchName.ach_single_player);
						}
						else
						{
							int playerCount = Team.ActiveMembersCount();
							if (playerCount == 2)
							{
								Achievements.Unlock(AchName.ach_two_player);
							}
							else if (playerCount == 3)
							{
								Achievements.Unlock(AchName.ach_three_player);
							}
							else if (playerCount == 4)
							{
								Achievements.Unlock(AchName.ach_four_player);
							}
						}

						JoggernautsSaveModifiersData modsData = MenuPersistentData.Instance.CurrentModifiersData();
						JoggernautsSaveModifiersValuesData values = modsData.GetCurrentValues();
						if (values.gameSpeed == JoggernautsSaveModifiersData.SpeedValueFromType(JogModSpeedTypes.Half))
						{
							Achievements.Unlock(AchName.ach_speed_half);
						}
						else if (values.gameSpeed == JoggernautsSaveModifiersData.SpeedValueFromType(JogModSpeedTypes.Double))
						{
							Achievements.Unlock(AchName.ach_speed_2x);
						}
						
						if (values.numberOfHearts == 1)
						{
							Achievements.Unlock(AchName.ach_hearts_one);
						}

						// Preset achievements require the modifier preset to be left at its
						// default values.
						if (modsData.currentType == JoggernautsModifierType.Zachmode && !values.isChangedFromDefault)
						{
							Achievements.Unlock(AchName.ach_zachmode);
						}
						else if (modsData.currentType == JoggernautsModifierType.Risky && !values.isChangedFromDefault)
						{
							Achievements.Unlock(AchName.ach_risky);
						}
					}

					// Category changes...
					alreadyHadAllGoldTrophies = !alreadyHadAllGoldTrophies && MenuPersistentData.Instance.CurrentSaveHasAllGoldTrophies();
					alreadyHadAllSecretTrophies = !alreadyHadAllSecretTrophies && MenuPersistentData.Instance.CurrentSaveHasAllSecretTrophies();
					alreadyHadAllBonusLevelsCompleted = !alreadyHadAllBonusLevelsCompleted && MenuPersistentData.Instance.CurrentSaveHasAllBonusLevelsCompleted();

					bool unlockedWorld2 = !alreadyHadWorld2 && MenuPersistentData.Instance.CurrentSaveHasUnlockedWorld2();
					bool unlockedWorld3 = !alreadyHadWorld3 && MenuPersistentData.Instance.CurrentSaveHasUnlockedWorld3();

					// If anything new happened, the matching postlevel scenes are queued in order
					// and the postlevel flow opens. Otherwise the game goes to world select after
					// a world's final level, or to the overmap.
					if (showCharacterPostlevel || unlockedWorld2 || unlockedWorld3 || showStoryLevelFinishedPostlevel ||
							 alreadyHadAllGoldTrophies || alreadyHadAllSecretTrophies || alreadyHadAllBonusLevelsCompleted)
					{
						MenuPostlevelSceneManager.Instance.unlockedCharacter = TeamSession.unlockedCharacterID;

						if (showCharacterPostlevel)
						{
							Team.RefreshWoLChars();

							MenuPostlevelSceneManager.Instance.needsToShowCharacterUnlock = true;
							MenuPostlevelSceneManager.Instance.unlockedCharacterColor = TeamSession.unlockedCharacterColor;

							if (TeamSession.unlockedCharacterID == CharacterID.C_Fish) { Achievements.Unlock(AchName.ach_fish); }
							else if (TeamSession.unlockedCharacterID == CharacterID.C_Gas) { Achievements.Unlock(AchName.ach_smoke); }
							else if (TeamSession.unlockedCharacterID == CharacterID.C_Visor) { Achievements.Unlock(AchName.ach_visor); }
							else if (TeamSession.unlockedCharacterID == CharacterID.C_Whale) { Achievements.Unlock(AchName.ach_whale); }
							else if (TeamSession.unlockedCharacterID == CharacterID.C_EyeKart) { Achievements.Unlock(AchName.ach_eyekart); }
							else if (TeamSession.unlockedCharacterID == CharacterID.C_CmdrVideo) { Achievements.Unlock(AchName.ach_cmdrvideo); }

							MenuPostlevelSceneManager.Instance.AddPostlevelScene(SceneName.Story240_postlevel);
						}

						if (unlockedWorld2 || unlockedWorld3 || showStoryLevelFinishedPostlevel)
						{
							MenuPostlevelSceneManager.Instance.needsToShowShipPartUnlock = true;

							if (unlockedWorld2)
							{
								MenuPostlevelSceneManager.Instance.finishedWorld = WorldID.World1;
								Achievements.Unlock(AchName.ach_ship_flooper);

                                MenuWorldSelectManager.worldMapToAnimate = WorldID.World2;
							}
							else if (unlockedWorld3)
							{
								MenuPostlevelSceneManager.Instance.finishedWorld = WorldID.World2;
								Achievements.Unlock(AchName.ach_ship_gofast);

								MenuWorldSelectManager.worldMapToAnimate = WorldID.World3;
							}
							else if (showStoryLevelFinishedPostlevel)
							{
								MenuPostlevelSceneManager.Instance.finishedWorld = WorldID.World3;
								Achievements.Unlock(AchName.ach_ship_dingle);
							}

							MenuPostlevelSceneManager.Instance.AddPostlevelScene(SceneName.Story240_postlevel);
						}

						// The incomplete-trophies scene is queued only when the outro is due and
						// neither trophy category was newly completed by this run.
						if (showStoryLevelFinishedPostlevel && !alreadyHadAllGoldTrophies && !alreadyHadAllSecretTrophies)
						{
							MenuPostlevelSceneManager.Instance.AddPostlevelScene(SceneName.Story260_trophiesIncomplete);					
						}
						else if (alreadyHadAllGoldTrophies)
						{
							MenuPostlevelSceneManager.Instance.AddPostlevelScene(SceneName.Story270_trophiesAllGold);
							MenuPostlevelSceneManager.Instance.needsToShowGlowtoniumUnlock = true;

							MenuPostlevelSceneManager.Instance.AddPostlevelScene(SceneName.Story240_postlevel);
						}
						else if (alreadyHadAllSecretTrophies)
						{
							MenuPostlevelSceneManager.Instance.AddPostlevelScene(SceneName.Story280_trophiesAllSecret);	
							MenuPostlevelSceneManager.Instance.AddPostlevelScene(SceneName.Menu050_credits);						
						}

						if (alreadyHadAllBonusLevelsCompleted)
						{
							MenuPostlevelSceneManager.Instance.needsToShowAllBonusLevelsUnlock = true;							
							MenuPostlevelSceneManager.Instance.AddPostlevelScene(SceneName.Story240_postlevel);
						}

						JoggernautsSceneManager.OpenStoryPostlevelScene();	
					}
					else
					{
						if (isFinalLevelOfWorld)
						{
							JoggernautsSceneManager.OpenWorldSelectScene();
						}
						else
						{
							JoggernautsSceneManager.OpenOvermapScene();
						}
					}
				}
				break;

				// Party and team-versus-team move on to the next level ID from the deck.
				case GameMode.Party:
				case GameMode.TeamVersusTeam:
				{
					LevelID nextLevelID = JoggernautsDeckData.Instance.NextLevelID();
					JoggernautsSceneManager.NavigateToLevelWithIdentifier(nextLevelID);
				}
				break;

				default:
					Debug.LogError("OnLevelCompleted() called with no Mode set. What happened?");
					break;
			}
		}

		public virtual void ShowLevelEnding(ShowLevelEnd fmodSource)
		{
			// InEnd is set before the level-ending GUI is shown.
			InEnd = true;
			JogGUIManager.GUILevelEnding.ShowLevelEndingGUI(fmodSource);
		}
		
		/// <summary>
		/// Registers as the joystick failure handler and hides the cursor while the level is
		/// active.
		/// </summary>
		protected virtual void OnEnable()
		{
			RegisterHandlingOnEnable();

			Cursor.visible = false;
		}

		/// <summary>
		/// Undoes the level-wide state on disable: the handler registration, any pause, the hidden
		/// cursor, and the time scale set from the modifiers in Awake.
		/// </summary>
		protected virtual void OnDisable()
		{
			DeregisterHandlingOnDisable();

			if (JoggernautsGameManager.HasInstance && JoggernautsGameManager.JogInstance.Paused)
			{
				JoggernautsGameManager.JogInstance.ClearPause();
			}

			Cursor.visible = true;
			Time.timeScale = 1.0f;
		}

		/// <summary>
		/// These Corgi entry points are emptied; spawning goes through SpawnMultipleCharacters and
		/// checkpoints through SaveCheckpoint.
		/// </summary>
		protected override void SpawnSingleCharacter() { }

		protected override IEnumerator SoloModeRestart() { yield return null; }

		protected override IEnumerator GotoLevelCo(string levelName) { yield return null; }

		public override void SetCurrentCheckpoint(CheckPoint newCheckPoint) { }
		protected override void CheckpointAssignment() { }
		/// <summary>
		/// Freezing is done with FreezePlayers and UnFreezePlayers instead.
		/// </summary>
		public override void FreezeCharacters() 
		{
			Debug.LogWarning("Corgi FreezeCharacters called, but not implemented");
		}

		public override void UnFreezeCharacters()
		{
			Debug.LogWarning("Corgi UnFreezeCharacters called, but not implemented");			
		}

		/// <summary>
		/// Outside team-versus-team, returns the only tagged level manager, or null when more than
		/// one is found.
		/// </summary>
		public static JoggernautsLevelManager GetSingleInstance()
		{
			if (JoggernautsGameManager.JogInstance.InTeamVersusTeam)
			{
				Debug.LogError("Do not call JoggernautsLevelManager.GetSingleInstance() during Team v Team");

				return null;
			}
			else
			{
				GameObject[] levelManagers = GetAllInstances();

				if (levelManagers.Length > 1)
				{
					Debug.LogError("JoggernautsLevelManager.GetSingleInstance() called but multiple instances found");
					return null;
				}

				return levelManagers[0].GetComponent<JoggernautsLevelManager>();
			}
		}
		
		/// <summary>
		/// Returns the first tagged level manager whose scene matches the object's scene, or null.
		/// </summary>
		public static JoggernautsLevelManager GetInstanceInSameSceneAs(GameObject obj)
		{
			GameObject[] levelManagers = GetAllInstances();
			for (int i = 0; i < levelManagers.Length; i++)
			{
				if (levelManagers[i].gameObject.scene == obj.scene)
				{
					return levelManagers[i].GetComponent<JoggernautsLevelManager>();
				}
			}

			return null;
		}

		/// <summary>
		/// Matches on TeamIndex, which is -1 until AssignTeam has run.
		/// </summary>
		public static JoggernautsLevelManager GetInstanceForTeam(int teamIndex)
		{
			GameObject[] levelManagers = GetAllInstances();
			for (int i = 0; i < levelManagers.Length; i++)
			{
				JoggernautsLevelManager levelManager = levelManagers[i].GetComponent<JoggernautsLevelManager>();
				if (levelManager.TeamIndex == teamIndex)
				{
					return levelManager;
				}
			}

			return null;
		}

		public static JoggernautsLevelManager GetInstanceForTeam(JoggernautsTeam team)
		{
			GameObject[] levelManagers = GetAllInstances();
			for (int i = 0; i < levelManagers.Length; i++)
			{
				JoggernautsLevelManager levelManager = levelManagers[i].GetComponent<JoggernautsLevelManager>();
				if (levelManager.Team == team)
				{
					return levelManager;
				}
			}

			return null;
		}

		/// <summary>
		/// Repeated calls within one frame share a single FindGameObjectsWithTag result. The
		/// returned array is the shared cache, so callers must not modify it.
		/// </summary>
		public static GameObject[] GetAllInstances()
		{
			if (_tempInstances == null || Time.frameCount != _lastInstancesFrame)
			{
				_lastInstancesFrame = Time.frameCount;
				_tempInstances = GameObject.FindGameObjectsWithTag("LevelManager");
			}

			return _tempInstances;
		}
	}
}
