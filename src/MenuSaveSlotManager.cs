/*
 * Runs the save-slot menu. On start it reads the save file from MenuPersistentData, fills four
 * slot buttons and resets the teams. Picking a slot selects it in MenuPersistentData and moves to
 * mode select. The second UI action starts a delete that goes through a confirmation canvas;
 * confirming wipes the slot and redraws the buttons from the refreshed data.
 */
using MoreMountains.Tools;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace DalviBex.Joggernauts {

    public class MenuSaveSlotManager : ManagedMenu<MenuSaveSlotManager> , IHandlesJoystickAssertFailure {

        public MenuSaveSlotButtonBehavior[] saveButtons;
        public GameObject confirmSaveSlotDeleteCanvas;
        public Sprite[] worldThumbs;

        private JoggernautsSaveData data;
        private int saveSlotIndexToDelete = -1;

        private void Start() {
            InitConfirmation(confirmSaveSlotDeleteCanvas);
            data = MenuPersistentData.Instance.FullSaveFile;
            SetupSaveButtons();
            JoggernautsGameManager.JogInstance.ResetTeams();
        }

        public override void GoBack() {
            base.GoBack();
            JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Menu015_title);
        }

        public override void HandleJoystickAssertFailure() {
           
        }

        protected override bool HandlePlayerInput(Player rwPlayer) {
            if (!base.HandlePlayerInput(rwPlayer)) return false;
            if (rwPlayer.GetButtonDown(RwAction.UIAction2)) {
                ButtonPressDeleteSelectedSaveData(rwPlayer.id);
                return false;
            }
            return true;
        }

        private void SetupSaveButtons() {
            // Fixed at four slots, so saveButtons and data.slots need at least four entries.
            for (int i = 0; i < 4; i++) {//setup save slot buttons
                saveButtons[i].slotIndex = i;
                saveButtons[i].SetupForJoggernautsSaveSlotData(data.slots[i]);
            }
        }

        public void ButtonPressSaveSlot(MenuSaveSlotButtonBehavior buttonBehavior) {
            int clickedIndex = buttonBehavior.slotIndex;
            MenuPersistentData.Instance.SetupForSaveSlotAtIndex(clickedIndex);
            JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Menu030_modeSelect);
        }

        /// <summary>
        /// Takes the first selected button. The confirmation shows only for a slot that holds a
        /// save, so pressing delete on an empty slot shows nothing.
        /// </summary>
        public void ButtonPressDeleteSelectedSaveData(int requestingRwPlayerId = -1) {
            for(int i = 0; i < 4; i++) {
                if (saveButtons[i].isSelected) {
                    saveSlotIndexToDelete = i;
                    break;
                }
            }
            if (saveSlotIndexToDelete > -1) {
                if(data.slots[saveSlotIndexToDelete].hasCreatedSave) {
                    ShowConfirmation(confirmSaveSlotDeleteCanvas, requestingRwPlayerId);
                }
            }
        }

        public void ButtonPressedSaveSlotDeleteCancel() {
            HideConfirmation(confirmSaveSlotDeleteCanvas);
            saveSlotIndexToDelete = -1;
        }

        public void ButtonPressedSaveSlotDeleteConfirm() {
            HideConfirmation(confirmSaveSlotDeleteCanvas);
            // The data is read again after the deletion so the buttons show the fresh empty slot.
            // The index then goes back to -1, so the next delete must find a selection again.
            MenuPersistentData.Instance.DeleteSaveSlotAtIndex(saveSlotIndexToDelete);
            data = MenuPersistentData.Instance.FullSaveFile;
            SetupSaveButtons();
            saveSlotIndexToDelete = -1;
        }
    }

}
