/*
 * Drives the post-level screen. On start it plays at most one unlock animation, chosen from the
 * flags on the persistent MenuPostlevelSceneManager in this order: character, ship part,
 * glowtonium, then all bonus levels. It clears the flag it used, so a later load of the screen
 * shows the next pending unlock. Leaving by the back action or by the third UI action asks
 * JoggernautsSceneManager to move on through the postlevel sequence.
 */
using MoreMountains.Tools;
using Rewired;
using TMPro;
using UnityEngine;

namespace DalviBex.Joggernauts {

    public class MenuPostLevelManager : ManagedMenu<MenuPostLevelManager> , IHandlesJoystickAssertFailure {

        public Animator postLevelAnimator;
        public TextMeshProUGUI unlockedName;

        private void Start() {
            // Without an animator nothing is shown and no flag is cleared.
            if (!postLevelAnimator) { Debug.LogWarning("Should have an animator reference here, probably."); return; }
            // Clears triggers left set from earlier, so only the triggers set below fire.
            postLevelAnimator.ResetTrigger("UnlockCharacter");
            postLevelAnimator.ResetTrigger("UnlockShipPart");
            postLevelAnimator.ResetTrigger("UnlockGlowtonium");
            if (MenuPostlevelSceneManager.Instance.needsToShowCharacterUnlock) {
                              // The animator's Color integer receives the unlocked character's
                              // color as its enum value.
                              postLevelAnimator.SetInteger("Color", (int)MenuPostlevelSceneManager.Instance.unlockedCharacterColor);

                // Each case sets a character trigger and the localized display name; a character
                // not listed here leaves both unchanged.
                switch (MenuPostlevelSceneManager.Instance.unlockedCharacter) {
                    case CharacterID.C_Fish:
                        postLevelAnimator.SetTrigger("Fish");
                        unlockedName.text = LocalizationAndPlatform.Instance.LocalizedString("character_name_fish");
                        break;
                    case CharacterID.C_Gas:                        
                        postLevelAnimator.SetTrigger("Fog");
                        unlockedName.text = LocalizationAndPlatform.Instance.LocalizedString("character_name_smoke");
                        break;
                    case CharacterID.C_Visor:
                        postLevelAnimator.SetTrigger("Visor");
                        unlockedName.text = LocalizationAndPlatform.Instance.LocalizedString("character_name_visor");
                        break;
                    case CharacterID.C_EyeKart:
                        postLevelAnimator.SetTrigger("EyeKart");
                        unlockedName.text = LocalizationAndPlatform.Instance.LocalizedString("character_name_eyekart");
                        break;
                    case CharacterID.C_Whale:
                        postLevelAnimator.SetTrigger("Whale");
                        unlockedName.text = LocalizationAndPlatform.Instance.LocalizedString("character_name_whale");
                        break;
                    case CharacterID.C_CmdrVideo:
                        postLevelAnimator.SetTrigger("CmdrVideo");
                        unlockedName.text = LocalizationAndPlatform.Instance.LocalizedString("character_name_cmdrvideo");
                        break;
                }
                // Cleared so the next load of the screen falls through to the next pending unlock.
                MenuPostlevelSceneManager.Instance.needsToShowCharacterUnlock = false;
            } else if (MenuPostlevelSceneManager.Instance.needsToShowShipPartUnlock) {
                postLevelAnimator.SetTrigger("UnlockShipPart");
                // The ship part follows the world just finished; any other WorldID sets only
                // UnlockShipPart.
                switch (MenuPostlevelSceneManager.Instance.finishedWorld) {
                    case WorldID.World1:
                        postLevelAnimator.SetTrigger("Deflooper");
                        Debug.Log("unlcked ship part. Deflooper");
                        break;
                    case WorldID.World2:
                        postLevelAnimator.SetTrigger("Gofastinator");
                        Debug.Log("unlcked ship part. Gofastinator");
                        break;
                    case WorldID.World3:
                        postLevelAnimator.SetTrigger("Dingleorb");
                        Debug.Log("unlcked ship part. Dingleorb");
                        break;
                }
                MenuPostlevelSceneManager.Instance.needsToShowShipPartUnlock = false;
            }else if (MenuPostlevelSceneManager.Instance.needsToShowGlowtoniumUnlock) {
                MenuPostlevelSceneManager.Instance.needsToShowGlowtoniumUnlock = false;
                postLevelAnimator.SetTrigger("UnlockGlowtonium");
            }else if (MenuPostlevelSceneManager.Instance.needsToShowAllBonusLevelsUnlock) {
                MenuPostlevelSceneManager.Instance.needsToShowAllBonusLevelsUnlock = false;
                postLevelAnimator.SetTrigger("UnlockPizza");
            }
        }

        public override void GoBack() {
            base.GoBack();
            JoggernautsSceneManager.ButtonPressedStoryPostlevel();
        }

        protected override bool HandlePlayerInput(Player rwPlayer) {
            if (!base.HandlePlayerInput(rwPlayer)) return false;
            // The third UI action acts like back but also plays the press sound, then returns
            // false to report the input as handled.
            if (rwPlayer.GetButtonDown(RwAction.UIAction3)) {
                MenuPersistentData.MenuSFXPlayButtonSelectionPressed();
                JoggernautsSceneManager.ButtonPressedStoryPostlevel();
                return false;
            }
            return true;
        }



        public override void HandleJoystickAssertFailure() {
            base.HandleJoystickAssertFailure();
            // Shows the no-joystick screen only when no joysticks are connected.
            if (ReInput.controllers.joystickCount == 0)
                MenuNoJoysticks.Show();
        }

        
    }

}
