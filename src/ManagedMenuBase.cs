/*
 * Shared singleton base for menus. On enable it clears the exiting flag, optionally starts the
 * scene's menu music, and gives menu control to all joysticks. Each frame, if ShouldAcceptInput
 * allows it, it polls the Rewired players in order and stops at the first one whose
 * HandlePlayerInput returns false. By default that happens when a player presses UICancel, which
 * asks the scene manager to go back. A confirmation panel can be shown on behalf of one player. It
 * blocks input and hands menu control to that player until HideConfirmation deactivates it at the
 * end of the frame and returns control to all joysticks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Rewired;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
    public class ManagedMenuBase<T> : Singleton<T> where T : Component
    {
        #region Editor

        [Header("FMOD")]
        [FMODUnity.EventRef]
        public string menuMusicEvent;

        public bool scenePlaysMenuMusic;

        #endregion

        #region Accessors

        public static bool HasInstance
        {
            get
            {
                return _instance != null;
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Set by Exit in the derived menus and reset on enable; while it is true,
        /// ShouldAcceptInput returns false.
        /// </summary>
        protected bool _isExiting;

        /// <summary>
        /// The UI selection from before a confirmation opened, so that HideConfirmation can restore
        /// it.
        /// </summary>
        protected GameObject _confirmLastSelected;
        protected GameObject _currentConfirmation;

        #endregion

        public SceneName sceneName = SceneName.None;
        /// <summary>
        /// Written to the FMOD "Change section" parameter right after the menu music event starts.
        /// </summary>
        public float sceneMenuMusicSection = 1f;

        #region MonoBehaviourOverrides

        protected virtual void OnEnable()
        {
            _isExiting = false;

            // Music starts only when the scene opts in, no level is running, and an event path is
            // set.
            if (scenePlaysMenuMusic && !JoggernautsGameManager.JogInstance.InALevel && !String.IsNullOrEmpty(menuMusicEvent)){
                MusicManAger.JogInstance.AllowFadeout = true;
                MusicManAger.JogInstance.StartBackgroundMusicEvent(menuMusicEvent);
                MusicManAger.JogInstance.SetMusicParameter("Change section", sceneMenuMusicSection);
            }

            SetupWhoCanControlMenu();
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void SetupWhoCanControlMenu()
        {
            JoggernautsJoystickManager.Instance.GiveMenuControlToAllJoysticks();
        }

        protected virtual void Update()
        {
        	if (!ShouldAcceptInput())
        		return;

        	HandleInputFromAnyPlayer();
        }

        protected virtual void HandleInputFromAnyPlayer()
        {
            if (!ReInput.isReady)
                return;
            // Players are polled in index order, so a lower-index player's input is handled first
            // in a frame.
            for (int i = 0; i < ReInput.players.playerCount; ++i)
            {
                if (!HandlePlayerInput(ReInput.players.GetPlayer(i)))
                {
                    // Stops polling the remaining players for this frame, so two players pressing
                    // cancel together produce one back request.
                    break;
                }
            }
        }
        #endregion

        protected virtual bool HandlePlayerInput(Player rwPlayer){
            if (rwPlayer.GetButtonDown(RwAction.UICancel)) {
                JoggernautsSceneManager.MenuWantsBack();
                // Returning false ends the per-player loop in HandleInputFromAnyPlayer for this
                // frame.
                return false;
            }
            return true;
        }

        protected virtual bool ShouldAcceptInput(){
            return !_isExiting && !IsConfirming();
        }

        protected virtual bool IsConfirming() {
            // A confirmation counts as open only while its object is active in the hierarchy; a
            // stored reference to an inactive object does not block input.
            return _currentConfirmation != null && _currentConfirmation.activeInHierarchy;
        }

        protected virtual void InitConfirmation(GameObject confirmation) {
            if (confirmation.activeInHierarchy) {
                Debug.LogError("Do not leave a confirmation active (" + confirmation.name + ") in the saved scene because the greedy Get Focus On Show method on its Cancel button will cause problems.");
            }
        }

        protected virtual void ShowConfirmation(GameObject confirmation, int requestingRwPlayerId)
        {
            // The selection is saved before the panel is activated, so HideConfirmation can return
            // focus to it.
            _confirmLastSelected = EventSystem.current.currentSelectedGameObject;
            _currentConfirmation = confirmation;
            _currentConfirmation.SetActive(true);
            // unassignedIndex means there is no specific requester, so menu control is left
            // unchanged.
            if (requestingRwPlayerId != JoggernautsJoystickManager.unassignedIndex)
            {
                JoggernautsJoystickManager.Instance.GiveMenuControlToRewiredPlayerId(requestingRwPlayerId);
            }
        }

        protected virtual void HideConfirmation(GameObject confirmation = null)
        {
            // With no argument, the open confirmation is hidden. A mismatched argument is logged
            // but is still the one hidden.
            if (confirmation == null) {
                confirmation = _currentConfirmation;
            }else if (confirmation != _currentConfirmation) {
                Debug.LogError("HideConfirmation() but _currentConfirmation mismatched!");
            }
            // Deactivation waits for the end of the frame, so IsConfirming keeps blocking input
            // for the rest of this frame while the selection is restored immediately.
            StartCoroutine(CoHideConfirmation(confirmation, false));
            EventSystem.current.SetSelectedGameObject(_confirmLastSelected);
        }

        private IEnumerator CoHideConfirmation(GameObject confirmation, bool state)
        {
            yield return new WaitForEndOfFrame();
            confirmation.SetActive(state);
            _currentConfirmation = null;
            JoggernautsJoystickManager.Instance.GiveMenuControlToAllJoysticks();
        }
    }
}
