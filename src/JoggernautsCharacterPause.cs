/*
 * Turns a player's pause input into a game pause or unpause, and makes sure only the player who
 * paused holds the menu. Input is ignored in attract mode and for one member of a single-player
 * team. When pausing, menu control passes to this player's Rewired id, and afterwards only the
 * holder of that id reaches TriggerPause. While paused, UICancel and Start also toggle.
 */
using Rewired;
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

namespace DalviBex.Joggernauts
{
    public class JoggernautsCharacterPause : CharacterPause
    {
        protected override void InternalHandleInput()
        {
            HandleInput();
        }

        protected override void HandleInput()
        {
            var c = ((JoggernautsPlayableCharacter)_character);
            var playerInput = c.PlayerInput;
            if (playerInput == null)
            {
                return;
            }

            // On a single-player team, input is ignored when pnum equals the int value of the
            // color of the team member at index 1.
            if (c.Team.IsSinglePlayer
                && (c.pnum == (int)c.Team.MemberAtIndex(1).color))
            {
                return;
            }
            else if (AttractModeManager.HasInstance)
            {
                return;
            }
            else if (!JoggernautsJoystickManager.SystemPauseUnpausePressed()
                && (playerInput.GetPauseDown()
                    || (JoggernautsGameManager.JogInstance.Paused && playerInput.Rewired.GetButtonDown("UICancel"))
                    || (JoggernautsGameManager.JogInstance.Paused && playerInput.Rewired.GetButtonDown("Start"))))
            {
                if (!JoggernautsGameManager.JogInstance.Paused)
                {
                    // Before pausing, this player takes menu control. While paused, control stays
                    // where it is.
                    JoggernautsJoystickManager.Instance.GiveMenuControlToRewiredPlayerId(playerInput.Rewired.id);
                }

                // While paused, another player's press returns here, so only the player who paused
                // can unpause.
                if (JoggernautsJoystickManager.MenuRewiredPlayerId != playerInput.Rewired.id)
                {
                    return;
                }

                TriggerPause();
            }
        }

        /// <summary>
        /// On PauseCharacter, disables all player related inputs.
        /// </summary>
        public override void PauseCharacter()
        {
            // These calls do nothing until the base condition reference exists.
            if (_condition == null)
            {
                return;
            }
            base.PauseCharacter();
        }

        public override void UnPauseCharacter()
        {
            if (_condition == null)
            {
                return;
            }
            base.UnPauseCharacter();
        }
    }
}
