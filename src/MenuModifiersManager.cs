/*
 * Edits the modifier settings: players cycle the overall difficulty type and adjust hearts,
 * checkpoints and speed for that type, and the screen shows whether the values differ from the
 * type's defaults. Each change edits dataCurrentValues, sets isDirtyData and refreshes the
 * matching widgets. UI selection events set modifierSelected, which decides what left/right input
 * changes. It is cleared to None while a confirmation is shown, so directional input is ignored
 * then. On close outside a level, dirty data is saved before going back. Inside a level, unchanged
 * data just closes, while changed data asks to restart and is saved here only if the restart is
 * confirmed.
 */
using System;
using MoreMountains.Tools;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace DalviBex.Joggernauts
{
    public class MenuModifiersManager : ManagedOverlaidMenu, IManagedOverlaidMenu
    {
        [HideInInspector]
        public enum TypeOfModifier
        {
            OverallType = 0, Hearts, Checkpoints, Speed, None
        }

        /// <summary>
        /// Which setting left/right input adjusts. As a field it starts at OverallType, the enum's
        /// 0 value, until a selection event or a confirmation changes it.
        /// </summary>
        private TypeOfModifier modifierSelected;

        [Header ("Refs")]
        public GameObject typeEasy;
        public GameObject typeNormal;
        public GameObject typeHard;
        public GameObject typeZachmode;
        public GameObject typeModifiedLabel;
        public Image[] heartCoverImages;
        public Image[] heartBackgrounds;
        public GameObject[] checkpointOptionSelections;
        public Text[] checkpointOptionBackgrounds;
        public GameObject[] speedOptionSelections;
        public Text[] speedOptionBackgrounds;
        public Color toggleOffColorSelected;
        public Color toggleOffColorDeselected;
        public GameObject confirmDefaultsCanvas;
        public GameObject confirmRestart;
        public GameObject confirmRestartLabelLevel;
        public GameObject confirmRestartLabelCheckpoint;

        /// <summary>
        /// The modifiers data this screen works on and later passes to SaveModifierData.
        /// </summary>
        private JoggernautsSaveModifiersData data;
        /// <summary>
        /// Values of the type chosen in data. They are fetched again whenever the type is switched
        /// or reset, and the Switch methods edit them in place.
        /// </summary>
        private JoggernautsSaveModifiersValuesData dataCurrentValues;
        /// <summary>
        /// Stock values for the chosen type, which SetupModified compares against dataCurrentValues
        /// to decide whether the modified label shows.
        /// </summary>
        private JoggernautsSaveModifiersValuesData dataCurrentTypeDefaultValues;
        /// <summary>
        /// Set by every accepted change. Outside a level it decides whether closing saves; inside a
        /// level it decides whether closing asks to restart.
        /// </summary>
        private bool isDirtyData = false;
        /// <summary>
        /// Set only by a confirmed restart and reported to the pause menu from OnDisable.
        /// </summary>
        private bool _isRestarting = false;

        private void Start ()
        {
            // init confirmation ui.
            InitConfirmation (confirmDefaultsCanvas);
            InitConfirmation (confirmRestart);

            // now get a copy of our data to work with, then setup the appropriate UI for it.
            data = new JoggernautsSaveModifiersData (MenuPersistentData.Instance.CurrentModifiersData ());
            dataCurrentValues = data.GetCurrentValues();
            // The defaults must belong to the current type, or the modified label would compare
            // against the wrong values.
            dataCurrentTypeDefaultValues = JoggernautsSaveModifiersValuesData.ValuesDataForType (dataCurrentValues.type);
            
            SetupForDataType ();

            // The alert is cleared once this screen has opened, and the overmap is told to refresh
            // its alert display.
            if (MenuPersistentData.Instance.CurrentSaveNeedsToShowModifiersAlert ())
            {
                MenuPersistentData.Instance.SetWhetherNeedsModifiersAlert (false);
                MenuOvermapManager.refreshModifiersAlert = true;
            }
        }

        protected override void OnDisable ()
        {
            base.OnDisable ();
            // Only inside a level is the pause menu told that this screen closed, and whether a
            // restart was chosen.
            if (JoggernautsGameManager.JogInstance.InALevel)
            {
                MenuPause.Instance.ModifiersDidClose (_isRestarting);
            }
        }

        protected override void SetupWhoCanControlMenu ()
        {
            // this does nothing since it's a pause menu.
        }

        /// <summary>
        /// Returns false when the base handling refuses the input or when this screen consumed a
        /// press, and true only when none of submit, action 2 or horizontal was pressed. Submit is
        /// checked first, then reset, then horizontal, so at most one action runs per call.
        /// </summary>
        protected override bool HandlePlayerInput (Player rwPlayer)
        {
            if (!base.HandlePlayerInput (rwPlayer)) {
                return false;
            }
            
            // check to save, reset, or navigate left/right.
            if (rwPlayer.GetButtonDown (RwAction.UISubmit)) {
                CloseAndSavePressed(rwPlayer.id);
                return false;
            }

            if (rwPlayer.GetButtonDown (RwAction.UIAction2)) {
                ResetToDefaultsPressed (rwPlayer.id);
                return false;
            }

            // A positive press on the horizontal axis means next; a negative press means previous.
            bool goNext = rwPlayer.GetButtonDown (RwAction.UIHorizontal);
            bool goPrev = rwPlayer.GetNegativeButtonDown (RwAction.UIHorizontal);
            
            if (goNext || goPrev) {
                HandleLeftOrRightPressed (goNext, goPrev);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called with -1 from the UI button path, which has no player id to pass to the
        /// confirmation.
        /// </summary>
        private void CloseAndSavePressed (int requestingRwPlayerId = -1)
        {
            if (JoggernautsGameManager.JogInstance.InALevel)
            {
                // With no changes there is nothing to restart for, so the pause menu is simply
                // asked to close.
                if (!isDirtyData) {
                    _isExiting = true;
                    MenuPause.Instance.ModifiersScreenWantsClose ();
                    return;
                }

                JoggernautsTeam team = JoggernautsGameManager.JogInstance.GetTeamAtIndex (0);
                JoggernautsLevelManager teamLevelManager = JoggernautsLevelManager.GetInstanceForTeam (team);

                // A spawn checkpoint X other than 0 selects the checkpoint wording for the restart
                // prompt; exactly 0 selects the level wording.
                bool byCheckpoint = teamLevelManager.TeamSession.spawnCheckPointX != 0f;
                if (byCheckpoint)
                {
                    confirmRestartLabelLevel.SetActive (false);
                    confirmRestartLabelCheckpoint.SetActive (true);
                }
                else {
                    confirmRestartLabelLevel.SetActive (true);
                    confirmRestartLabelCheckpoint.SetActive (false);
                }

                // we did make changes, force a reload of the level now.
                modifierSelected = TypeOfModifier.None;
                ShowConfirmation (confirmRestart, requestingRwPlayerId);
                return;
            }

            // Outside a level, changes are saved right away and no restart is involved.
            if (isDirtyData)
            {
                MenuPersistentData.Instance.SaveModifierData (data);
            }
            JoggernautsSceneManager.MenuWantsBack ();
        }

        /// <summary>
        /// Nothing is reset here; the reset happens only in ButtonPressedConfirmationConfirm.
        /// </summary>
        private void ResetToDefaultsPressed (int requestingRwPlayerId = -1)
        {
            // first show the confirmation
            modifierSelected = TypeOfModifier.None;
            ShowConfirmation (confirmDefaultsCanvas, requestingRwPlayerId);
        }

        /// <summary>
        /// goNext is tested before goPrev in every case. The type case hands both directions to
        /// SwitchToNextType, and the other settings stop at their ends instead of wrapping.
        /// </summary>
        private void HandleLeftOrRightPressed (bool goNext, bool goPrev)
        {
            switch (modifierSelected)
            {
                case TypeOfModifier.None:
                    return;
                case TypeOfModifier.OverallType:

                    if (goNext) {
                        SwitchToNextType ();
                    }
                    else if (goPrev) {
                        SwitchToNextType (true);
                    }
                    break;
                case TypeOfModifier.Hearts:

                    int currentHearts = dataCurrentValues.numberOfHearts;
                    if (goNext) {
                        // Hearts are kept within 1 to 10. For example, next at 10 yields 10, which
                        // SwitchToHeartValue then ignores because the value is unchanged.
                        int nextHearts = currentHearts == 10 ? 10 : (currentHearts + 1);
                        SwitchToHeartValue (nextHearts);
                    } else if (goPrev) {
                        int nextHearts = currentHearts == 1 ? 1 : (currentHearts - 1);
                        SwitchToHeartValue (nextHearts);
                    }

                    break;
                case TypeOfModifier.Checkpoints:
                    if (goNext)
                    {
                        // going to the 'next' checkpoint
                        if (dataCurrentValues.checkpoints == JoggernautsModifierCheckpoints.Double)
                        {
                            return;
                        }
                        if (dataCurrentValues.checkpoints == JoggernautsModifierCheckpoints.Half)
                        {
                            SwitchToCheckpointValue (JoggernautsModifierCheckpoints.Normal);
                        }
                        else if (dataCurrentValues.checkpoints == JoggernautsModifierCheckpoints.Normal)
                        {
                            SwitchToCheckpointValue (JoggernautsModifierCheckpoints.Double);
                        }
                    }
                    else if (goPrev)
                    {
                        // going to the 'previous' checkpoint
                        if (dataCurrentValues.checkpoints == JoggernautsModifierCheckpoints.Half)
                        {
                            return;
                        }
                        if (dataCurrentValues.checkpoints == JoggernautsModifierCheckpoints.Normal)
                        {
                            SwitchToCheckpointValue (JoggernautsModifierCheckpoints.Half);
                        }
                        else if (dataCurrentValues.checkpoints == JoggernautsModifierCheckpoints.Double)
                        {
                            SwitchToCheckpointValue (JoggernautsModifierCheckpoints.Normal);
                        }
                    }
                    break;
                case TypeOfModifier.Speed:
                    // Speed is stored as a float and converted to a step here so it can move one
                    // step at a time.
                    JogModSpeedTypes currentSpeed = JoggernautsSaveModifiersData.SpeedTypeFromFloat (dataCurrentValues.gameSpeed);
                    if (goNext)
                    {
                        // going to the 'next' speed
                        if (currentSpeed == JogModSpeedTypes.Double)
                        {
                            return;
                        }
                        // Moves to the adjacent enum value. The Double check above keeps the cast
                        // from stepping past the last speed, and the Half check below does the
                        // same at the other end.
                        JogModSpeedTypes nextSpeed = (JogModSpeedTypes) (((int) currentSpeed) + 1);
                        SwitchToSpeedType (nextSpeed);
                    }
                    else if (goPrev)
                    {
                        // going to the 'previous' speed
                        if (currentSpeed == JogModSpeedTypes.Half)
                        {
                            return;
                        }
                        JogModSpeedTypes nextSpeed = (JogModSpeedTypes) (((int) currentSpeed) - 1);
                        SwitchToSpeedType (nextSpeed);
                    }
                    break;
            }
        }

        /// <summary>
        /// Unlike the value switches, this always plays the sound and marks the data dirty. It
        /// rebuilds the whole UI because the new type brings its own set of values.
        /// </summary>
        private void SwitchToNextType (bool previousInstead = false)
        {
            MenuPersistentData.MenuSFXPlayButtonSelectionChanged ();

            if (!previousInstead)
            {
                data.SetNextType ();
            }
            else
            {
                data.SetPreviousType ();
            }
            
            dataCurrentValues = data.GetCurrentValues();
            // The defaults are fetched again so the modified label compares against the new type's
            // defaults.
            dataCurrentTypeDefaultValues = JoggernautsSaveModifiersValuesData.ValuesDataForType (dataCurrentValues.type);
            
            SetupForDataType ();
            isDirtyData = true;
        }

        private void SwitchToHeartValue(int nextHeartsValue)
        {
            // A request for the value already set, such as a clamped press or clicking the heart
            // already chosen, plays no sound and leaves isDirtyData as it was.
            if (nextHeartsValue != dataCurrentValues.numberOfHearts)
            {
                MenuPersistentData.MenuSFXPlayButtonSelectionChanged ();
                dataCurrentValues.numberOfHearts = nextHeartsValue;

                isDirtyData = true;
                // Only the hearts and the modified label are refreshed; the other widgets do not
                // depend on this value.
                SetupHearts ();
                SetupModified ();
            }
        }
        
        private void SwitchToCheckpointValue(JoggernautsModifierCheckpoints newCheckpointValue)
        {
            if (dataCurrentValues.checkpoints != newCheckpointValue)
            {
                MenuPersistentData.MenuSFXPlayButtonSelectionChanged ();
                dataCurrentValues.checkpoints = newCheckpointValue;

                isDirtyData = true;
                SetupCheckpoints ();
                SetupModified ();
            }
        }

        private void SwitchToSpeedType (JogModSpeedTypes newSpeed)
        {
            // Comparing as steps rather than floats means any float that maps to the requested
            // step counts as no change.
            JogModSpeedTypes currentSpeed = JoggernautsSaveModifiersData.SpeedTypeFromFloat (dataCurrentValues.gameSpeed);
            Debug.Log ("currentSpeed is " + currentSpeed + ", newSpeed is " + newSpeed);
            if (currentSpeed != newSpeed)
            {
                MenuPersistentData.MenuSFXPlayButtonSelectionChanged ();
                // The step is stored back as its float value, which SetupSpeed and later
                // comparisons convert to a step again.
                dataCurrentValues.gameSpeed = JoggernautsSaveModifiersData.SpeedValueFromType (newSpeed);

                isDirtyData = true;
                SetupSpeed ();
                SetupModified ();
            }
        }

        //
        // button call backs.
        //

        /*  Confirmation - Defaults - */

        public void ButtonPressedConfirmationCancel ()
        {
            HideConfirmation (confirmDefaultsCanvas);
        }

        /// <summary>
        /// dataCurrentTypeDefaultValues is left unchanged here, so SetupModified compares against
        /// the defaults fetched when the type last changed.
        /// </summary>
        public void ButtonPressedConfirmationConfirm ()
        {
            Debug.Log ("resetting modifiers for type: " + dataCurrentValues.type);
            
            // actually do the reset stuff here.
            data.ResetCurrentType ();
            
            dataCurrentValues = data.GetCurrentValues ();
            
            SetupForDataType ();
            // Marked dirty even when the values already matched the defaults before the reset.
            isDirtyData = true;
            
            HideConfirmation (confirmDefaultsCanvas);
        }

        /* Confirmation - Restart - */

        public void ButtonPressedRestartCancel () {
            // Declining the restart closes without saving, so the changes do not reach
            // SaveModifierData.
            HideConfirmation (confirmRestart);
            _isExiting = true;
            MenuPause.Instance.ModifiersScreenWantsClose ();
        }

        /// <summary>
        /// Saves first, then sets _isRestarting before asking the pause menu to close, so OnDisable
        /// reports true if that close disables this object. Finally it restarts the level for team
        /// 0, the same team CloseAndSavePressed checked.
        /// </summary>
        public void ButtonPressedRestartConfirm ()
        {
            MenuPersistentData.Instance.SaveModifierData (data);
            HideConfirmation (confirmRestart);
            _isRestarting = true;
            _isExiting = true;
            MenuPause.Instance.ModifiersScreenWantsClose ();
            
            JoggernautsTeam team = JoggernautsGameManager.JogInstance.GetTeamAtIndex (0);
            JoggernautsLevelManager teamLevelManager = JoggernautsLevelManager.GetInstanceForTeam (team);
            teamLevelManager.RestartLevel ();
        }

        /* Navigation - */

        public void ButtonPressedCloseAndSave () {
            // UI buttons pass no player id, so any confirmation is requested with -1.
            CloseAndSavePressed ();
        }

        /* Type - */
        public void ButtonPressedTypeShouldCycle () {
            SwitchToNextType ();
        }

        /// <summary>
        /// The button supplies the heart count directly. Unlike the left/right path there is no 1
        /// to 10 clamp here, so the value must come from a valid button.
        /// </summary>
        public void ButtonPressedHeartValue (int newValue) {
            SwitchToHeartValue (newValue);
        }

        public void ButtonPressedResetToDefaults () {
            ResetToDefaultsPressed ();
        }

        public void ButtonPressedCheckpointValueHalf () {
            SwitchToCheckpointValue (JoggernautsModifierCheckpoints.Half);
        }

        public void ButtonPressedCheckpointValueNormal () {
            SwitchToCheckpointValue (JoggernautsModifierCheckpoints.Normal);
        }

        public void ButtonPressedCheckpointValueDouble () {
            SwitchToCheckpointValue (JoggernautsModifierCheckpoints.Double);
        }

        public void ButtonPressedSpeedHalf () {
            Debug.Log ("button pressed half speed.");
            SwitchToSpeedType (JogModSpeedTypes.Half);
        }

        public void ButtonPressedSpeedThreeQuarters () {
            SwitchToSpeedType (JogModSpeedTypes.ThreeQuarters);
        }

        public void ButtonPressedSpeedNormal () {
            SwitchToSpeedType (JogModSpeedTypes.Normal);
        }

        public void ButtonPressedSpeedOneAndAHalf () {
            SwitchToSpeedType (JogModSpeedTypes.OneAndAHalf);
        }

        public void ButtonPressedSpeedDouble () {
            SwitchToSpeedType (JogModSpeedTypes.Double);
        }

        /// <summary>
        /// Deselecting the type button changes nothing, so modifierSelected keeps OverallType until
        /// another selection event or a confirmation sets it.
        /// </summary>
        public void EventTypeButtonSelected (bool selected)
        {
            if (selected) {
                modifierSelected = TypeOfModifier.OverallType;
            }
        }

        /// <summary>
        /// The heart backgrounds use the selected tint while this row has focus and the deselected
        /// tint otherwise. Deselecting does not clear modifierSelected.
        /// </summary>
        public void EventHeartsButtonSelected (bool selected)
        {
            if (selected) {
                modifierSelected = TypeOfModifier.Hearts;
                foreach (var image in heartBackgrounds) {
                    image.color = toggleOffColorSelected;
                }
            } else {
                foreach (var image in heartBackgrounds) {
                    image.color = toggleOffColorDeselected;
                }
            }
        }

        public void EventCheckpointsButtonSelected (bool selected)
        {
            if (selected) {
                modifierSelected = TypeOfModifier.Checkpoints;
                foreach (var image in checkpointOptionBackgrounds) {
                    image.color = toggleOffColorSelected;
                }
            } else {
                foreach (var image in checkpointOptionBackgrounds) {
                    image.color = toggleOffColorDeselected;
                }
            }
        }

        public void EventSpeedButtonSelected (bool selected)
        {
            if (selected) {
                modifierSelected = TypeOfModifier.Speed;
                foreach (var image in speedOptionBackgrounds) {
                    image.color = toggleOffColorSelected;
                }
            } else {
                foreach (var image in speedOptionBackgrounds) {
                    image.color = toggleOffColorDeselected;
                }
            }
        }

        //
        // Setup UI.
        //

        private void SetupForDataType () {
            typeNormal.SetActive (data.currentType == JoggernautsModifierType.Normal);
            typeEasy.SetActive (data.currentType == JoggernautsModifierType.Easier);
            typeHard.SetActive (data.currentType == JoggernautsModifierType.Risky);
            typeZachmode.SetActive (data.currentType == JoggernautsModifierType.Zachmode);

            SetupModified ();
            SetupHearts ();
            SetupCheckpoints ();
            SetupSpeed ();
        }

        /// <summary>
        /// Also records on the current values whether they differ from the type defaults, in
        /// addition to toggling the label.
        /// </summary>
        private void SetupModified () {
            if (dataCurrentValues.Equals (dataCurrentTypeDefaultValues))
            {
                dataCurrentValues.isChangedFromDefault = false;
                typeModifiedLabel.SetActive (false);
            }
            else {
                dataCurrentValues.isChangedFromDefault = true;
                typeModifiedLabel.SetActive (true);
            }
        }

        /// <summary>
        /// The first heartCount covers are shown and the rest hidden. For example, 3 hearts with 10
        /// images shows indices 0 to 2 and hides 3 to 9.
        /// </summary>
        private void SetupHearts ()
        {
            int heartCount = dataCurrentValues.numberOfHearts;
            for (int i = 0; i < heartCoverImages.Length; i++)
            {
                if (i + 1 <= heartCount)
                {
                    heartCoverImages [i].gameObject.SetActive (true);
                }
                else
                {
                    heartCoverImages [i].gameObject.SetActive (false);
                }
            }
        }

        private void SetupCheckpoints ()
        {
            // The checkpoint enum's integer value is used as an index, so
            // checkpointOptionSelections must be ordered the same way as the enum.
            int checkpointsCount = (int) dataCurrentValues.checkpoints;
            for (var i = 0; i < checkpointOptionSelections.Length; i++)
            {
                if (i == checkpointsCount)
                {
                    checkpointOptionSelections [i].SetActive (true);
                }
                else
                {
                    checkpointOptionSelections [i].SetActive (false);
                }
            }
        }

        private void SetupSpeed ()
        {
            // The speed step's integer value indexes speedOptionSelections, so the array must
            // follow the enum's order from Half to Double.
            JogModSpeedTypes selectedSpeed = JoggernautsSaveModifiersData.SpeedTypeFromFloat (dataCurrentValues.gameSpeed);
            for (var i = 0; i < speedOptionSelections.Length; i++)
            {
                if (i == (int) selectedSpeed)
                {
                    speedOptionSelections [i].SetActive (true);
                }
                else
                {
                    speedOptionSelections [i].SetActive (false);
                }
            }
        }
    }
}
