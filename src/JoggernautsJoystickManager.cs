/*
 * Decides which Rewired player drives the UI and sets up the EventSystem's
 * RewiredStandaloneInputModule to match. It also switches controller map layouts between play and
 * menu modes and reacts to controllers connecting and disconnecting. On a disconnect it checks
 * team 0's joysticks. The check is skipped while joysticks are enrolling, and a failure with no
 * handler is deferred through _needsJoystickAssertAfterDelay until DoAnyDelayedJoystickAsserts
 * runs after EndJoystickEnrollmentPeriod. After any check, menu ownership falls back to all
 * joysticks if the chosen menu player has none.
 */
using MoreMountains.Tools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DalviBex.Joggernauts;
using Rewired;
using Rewired.Integration.UnityUI;
using UnityEngine.EventSystems;

namespace DalviBex.Joggernauts
{
	public class JoggernautsJoystickManager : PersistentSingleton<JoggernautsJoystickManager>
	{
		/// <summary>
		/// Starts at 0. unassignedIndex (-1) means every game player drives the menu.
		/// </summary>
		public static int MenuRewiredPlayerId { get; protected set; }
		public static bool HasMenuRewired { get => MenuRewiredPlayerId >= 0; }
		public static Player MenuRewired { get => ReInput.players.GetPlayer(MenuRewiredPlayerId); }
		public static int unassignedIndex = -1;
		
		/// <summary>
		/// The system player is fetched lazily on first use and cached.
		/// </summary>
		protected static Player _systemPlayer;

		/// <summary>
		/// Set when team 0's check fails with no failure handler; cleared when the delayed check
		/// runs.
		/// </summary>
		protected bool _needsJoystickAssertAfterDelay;
		
		// if this var is true, we assume we've had zero joystick assert issues, so we're just going through the process of enrolling players
		// after setting this var to false, we expect the game to check for joystick assert issues
		protected bool _isEnrollingJoysticks = true; 
        
		public IHandlesJoystickAssertFailure CurrentFailureHandler { get; set; }
		
		protected override void Awake()
		{
			base.Awake();
			// Only the surviving singleton subscribes, and OnDestroy unsubscribes the same
			// instance.
			if (this == _instance)
			{
				ReInput.ControllerConnectedEvent += OnControllerConnected;
				ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;
				ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
			}
		}
		
		public void BeginJoystickEnrollmentPeriod()
		{
			_isEnrollingJoysticks = true;
		}
		
		public void EndJoystickEnrollmentPeriod()
		{
			_isEnrollingJoysticks = false;
		}
		
		public void DoAnyDelayedJoystickAsserts()
		{
			if (_isEnrollingJoysticks)
			{
				// we don't have a failure, just keep enrolling
				return;
			}
			
			if (_needsJoystickAssertAfterDelay)
			{
				// The flag must clear first, or AssertAssignedJoysticks would stop at its own
				// pending-delay check.
				_needsJoystickAssertAfterDelay = false;
				
				// The coroutine has no yield return, so StartCoroutine runs it to the end before
				// the ownership check below.
				StartCoroutine(AssertAssignedJoysticks(false));
				
				AssertMenuRewiredOwnership();
			}
		}
		
		public void RegisterDelayedJoystickAssert()
		{
			Debug.Log("RegisterDelayedJoystickAssert");
			_needsJoystickAssertAfterDelay = true;
		}
		
		public void GiveMenuControlToAllJoysticks()
		{
			MenuRewiredPlayerId = unassignedIndex;
			
			RewiredStandaloneInputModule input = EventSystem.current.GetComponent<RewiredStandaloneInputModule>();
			input.UseAllRewiredGamePlayers = true;
		}
		
		public void LimitMenuControlToAssignedTeam()
		{
		}
		
		public void GiveMenuControlToRewiredPlayerId(int rewiredPlayerId)
		{
			MenuRewiredPlayerId = rewiredPlayerId;
			
			RestrictMenuInputToMenuPlayer();
		}
		
		protected void RestrictMenuInputToMenuPlayer()
		{
			// With no single menu player the module is left as it is.
			if (!HasMenuRewired)
			{
				return;
			}
			
			RewiredStandaloneInputModule input = EventSystem.current.GetComponent<RewiredStandaloneInputModule>();
			input.RewiredPlayerIds = new int[]{ MenuRewiredPlayerId };
			input.UseAllRewiredGamePlayers = false;
		}
		
		public static bool SystemPauseUnpausePressed()
		{
			if (_systemPlayer == null)
			{
				_systemPlayer = ReInput.players.GetSystemPlayer();
			}
			return _systemPlayer.GetButtonDown("Pause") || _systemPlayer.GetButtonDown("UICancel");
		}
		
		public void RestoreAllControllerInput()
		{
			RemapInputForPlayMode();
		}
		
		public JoystickType JoystickTypeForMenuPlayer()
		{
			Player playerForJoystick = ReInput.players.GetPlayer(MenuRewiredPlayerId);
			
			return JoystickTypeForRewiredPlayer(playerForJoystick);
		}
		
		public JoystickType JoystickTypeForRewiredPlayer(Player rewiredPlayer)
		{
			// With no joysticks the player counts as keyboard. Otherwise the first joystick's name
			// is compared against fixed device names, and any unmatched name stays ProOrPC.
			JoystickType joystickType = JoystickType.ProOrPC;
			
			if (rewiredPlayer.controllers.Joysticks.Count == 0)
			{
				joystickType = JoystickType.Keyboard;
			}
			else if (rewiredPlayer.controllers.Joysticks[0].name == "Nintendo Switch")
			{
				joystickType = JoystickType.JoyConAttached;
			}
			else if (rewiredPlayer.controllers.Joysticks[0].name == "Nintendo Joy-Con (Dual)")
			{
				joystickType = JoystickType.JoyConPair;
			}
			else if (rewiredPlayer.controllers.Joysticks[0].name == "Nintendo Joy-Con (R)" || 
					 rewiredPlayer.controllers.Joysticks[0].name == "Nintendo Joy-Con (L)")
			{
				joystickType = JoystickType.JoyConSingle;
			}
			
			return joystickType;
		}
		
		protected virtual IEnumerator AssertAssignedJoysticks(bool forceApplet = false)
		{
			JogDebug.Log("AssertAssignedJoysticks() when _isEnrollingJoysticks == " + _isEnrollingJoysticks);
			if (_isEnrollingJoysticks)
			{
				yield break;
			}
			
			// A deferred check is already pending, so this one waits for
			// DoAnyDelayedJoystickAsserts.
			if (_needsJoystickAssertAfterDelay)
			{
				yield break;
			}
			
			JoggernautsTeam team0 = JoggernautsGameManager.JogInstance.GetTeamAtIndex(0);
			bool allJoysticksCurrent = team0.AssertJoysticks();
			
			if (!allJoysticksCurrent)
			{
				// With no handler the check is deferred. With one, team 0 members whose joysticks
				// dropped are deactivated before the handler responds.
				if (CurrentFailureHandler == null)
				{
					RegisterDelayedJoystickAssert();
				}
				else
				{
					// deactivate current team 0 if any missings joysticks
					team0.DeactivateMembersWithDroppedJoysticks();
					
					CurrentFailureHandler.HandleJoystickAssertFailure();
				}
			}
			
			// Maps are remapped whether or not the check passed.
			RemapInputForPlayMode();
		}
		
		public virtual void RemapInputForPlayMode()
		{
			JoggernautsTeam teamZero = JoggernautsGameManager.JogInstance.GetTeamAtIndex(0);
			
			Debug.Log("Remap Input For Play Mode: " + (teamZero.IsSinglePlayer ? "Single Player" : "Multiplayer"));
			
			for (int i = 0; i < ReInput.players.playerCount; i++)
			{
				Player player = ReInput.players.Players[i];
				
				if (teamZero.IsSinglePlayer)
				{
					// The Default category is switched off first, so only the chosen layouts stay
					// on. Single player enables the "Single Player" layout. Multiplayer enables
					// the shared "Default" layout plus a layout named after each player.
					player.controllers.maps.SetMapsEnabled(false, "Default");
					player.controllers.maps.SetMapsEnabled(true, "Default", "Single Player");
				}
				else
				{
					player.controllers.maps.SetMapsEnabled(false, "Default");
					player.controllers.maps.SetMapsEnabled(true, "Default", "Default");
					player.controllers.maps.SetMapsEnabled(true, "Default", player.name);
				}
			}
		}
		
		public virtual void RemapInputForMenuMode()
		{
			Debug.Log("Remap Input For Menu Mode");
			
			for (int i = 0; i < ReInput.players.playerCount; i++)
			{
				Player player = ReInput.players.Players[i];
				
				// Menu mode switches off every Default-category map and leaves other categories
				// alone.
				player.controllers.maps.SetMapsEnabled(false, "Default");
			}
		}
		
		protected virtual void AssertMenuRewiredOwnership()
		{
			RewiredStandaloneInputModule input = EventSystem.current.GetComponent<RewiredStandaloneInputModule>();
			
			// No check is needed when the module is missing or already accepts every game player.
			if (input == null || input.UseAllRewiredGamePlayers)
			{
				return;  // no coer issue if currently allowing any input
			}
			
			bool menuIsValid = false;
			
			// Ownership is valid only if the module's first id matches the menu player and that
			// player still has a joystick. Example: if menu player 2 loses its last joystick,
			// joystickCount is 0 and menu control goes to all joysticks.
			if (HasMenuRewired // we have a menu rewired,
				&& MenuRewiredPlayerId == input.RewiredPlayerIds[0]) // and single player is set in the input module
			{
				Player player = ReInput.players.GetPlayer(MenuRewiredPlayerId);
				
				if (player != null && player == MenuRewired && player.controllers.joystickCount > 0)
				{
					menuIsValid = true;
				}
			}
			
			if (!menuIsValid)
			{
				GiveMenuControlToAllJoysticks();
			}
		}

		void OnControllerConnected(ControllerStatusChangedEventArgs args)
		{
			JogDebug.Log("Controller Connected! Name = " + args.name + " controllerId = " + args.controllerId + " Type = " + args.controllerType);
			
			AssertMenuRewiredOwnership();
		}
		
		void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args)
		{
			JogDebug.Log("Controller PRE- Disconnect! Name = " + args.name + " controllerId = " + args.controllerId + " Type = " + args.controllerType);
		}

		void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
		{
			JogDebug.Log("Controller Disconnected! Name = " + args.name + " controllerId = " + args.controllerId + " Type = " + args.controllerType);
			
			StartCoroutine(AssertAssignedJoysticks());
			
			AssertMenuRewiredOwnership();
		}
		
		protected virtual void OnDestroy()
		{
			if (this == _instance)
			{
				// Clears the singleton reference and removes the three event handlers added in
				// Awake.
				_instance = null;
				ReInput.ControllerConnectedEvent -= OnControllerConnected;
				ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
				ReInput.ControllerPreDisconnectEvent -= OnControllerPreDisconnect;
			}
		}
	}
}
