/*
 * Plays a slide-based story cinematic. Start picks the animator's cinematic and emotion list for
 * the three trophy outro scenes, and other scenes keep the default list. Update advances a slide
 * every 20 unscaled seconds and Submit advances at once; each advance shows the coach unit's next
 * emotion while any remain and fires the Continue trigger. Start, or a call to ExitStory, stops
 * updates and picks the next scene from the scene and the game mode.
 */
using UnityEngine;
using Rewired;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts {
	public class MenuCinematicManager : ManagedMenu<MenuCinematicManager>, IHandlesJoystickAssertFailure {
		public Animator animator;
		public CoachEmotionUnit ceu;

		protected int _emotion;
		protected bool _exitingStory;

		// Current setup automatically advances slides, but doesn't end scene at end of cinematic.
		protected float _autoDelay = 20f;
		/// <summary>
		/// -1 means the first Update has not run yet; after that it holds an unscaled-time deadline
		/// for the next automatic advance.
		/// </summary>
		protected float _autoNextSlideAt = -1f;

		protected string[] _emotions = { ":(", ":o", "x[", ":(", ":o", ">:[", ":(", ":)", ":(", ":)", ":(" };

		public override void HandleJoystickAssertFailure() {
			base.HandleJoystickAssertFailure();
			
			if (ReInput.controllers.joystickCount == 0) {
				MenuNoJoysticks.Show();
			}
		}

		void Start() {
			switch (sceneName) {
			case SceneName.Story260_trophiesIncomplete:
				animator.SetInteger("CinematicID", 2);
				_emotions = new string[] { ":o", ":)" };
				break;
			case SceneName.Story270_trophiesAllGold:
				animator.SetInteger("CinematicID", 3);
				_emotions = new string[] { ":)", ":o", ":(", ":)" };
				break;
			case SceneName.Story280_trophiesAllSecret:
				animator.SetInteger("CinematicID", 4);
				_emotions = new string[] { ":o", "x[" };
				break;
			}
		}

		protected override void Update() {
			if (_exitingStory)
				return;

			// First frame only: shows the first emotion and starts the timer, and input is not
			// read on this frame.
			if (_autoNextSlideAt == -1f) {
				ceu.SetTalking(true);
				
				// Change emotion of organism on first Update.

				if (_emotion < _emotions.Length)
					ceu.Express(_emotions[_emotion++], 1f);
				
				// Set the auto advance timeout.

				ResetAutoAdvance();
			} else if (Time.unscaledTime >= _autoNextSlideAt) {
				AdvanceStory();
			} else {
				// Input goes through the base only on frames that do not auto-advance.
				base.Update();
			}
		}

		protected override bool HandlePlayerInput(Player rwPlayer) {
			if (rwPlayer.GetButtonDown(RwAction.Start)) {
				MenuPersistentData.MenuSFXPlayButtonSelectionPressed();
				ExitStory();
				
				return false;
			}
			
			if (rwPlayer.GetButtonDown(RwAction.UISubmit)) {
				AdvanceStory();
				
				return false;
			}
			
			return true;
		}
		
		public void ButtonPressedAdvanceStory() {
			AdvanceStory();
		}
		
		protected void AdvanceStory() {
			// Example: the trophiesIncomplete outro has two emotions, so index 0 is shown on the
			// first Update, index 1 on the first advance, and later advances only fire Continue.
			if (_emotion < _emotions.Length)
				ceu.Express(_emotions[_emotion++], 1f);
	
			animator.SetTrigger("Continue");
			ResetAutoAdvance();
		}

		protected void ResetAutoAdvance() {
			_autoNextSlideAt = Time.unscaledTime + _autoDelay;
		}
		
		public void ExitStory() {
			// Keeps Update from advancing or reading input while the scene transition runs.
			_exitingStory = true;
			
			switch (sceneName) {
			case SceneName.Story260_trophiesIncomplete:
			case SceneName.Story270_trophiesAllGold:
			case SceneName.Story280_trophiesAllSecret:
				MenuPersistentData.Instance.SetOutroWatched();
				JoggernautsSceneManager.ButtonPressedStoryPostlevel();
				return;
			}
			
			SceneName destinationSceneName = SceneName.None;
	
			if (MenuPersistentData.Instance.currentMode == GameMode.Story) {
				MenuPersistentData.Instance.SetIntroWatched();
				destinationSceneName = SceneName.Shared110_controllers;
			} else if (MenuPersistentData.Instance.currentMode == GameMode.Options) {
				destinationSceneName = SceneName.Menu030_modeSelect;
			} else {
				destinationSceneName = SceneName.Menu015_title;
			}
	
			JoggernautsSceneManager.TransitionToShipMenuScene(destinationSceneName);
	    }
	}
}
