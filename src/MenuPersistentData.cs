/*
 * Keeps the menu state that lasts across scene loads: the loaded save file, which of its slots is
 * active, the chosen game mode and level, and the menu sound events. Choosing a slot through
 * CurrentSaveIndex sets SaveSlotData from that slot, picks a starting level from its story
 * progress and applies its audio volumes, so most slot queries expect a slot to be chosen first.
 * Changes go into FullSaveFile.slots and then through SaveAllData. SaveAllData runs at most one
 * save coroutine at a time and folds any extra requests into one follow-up save. A level run is
 * tracked by calling SetupLevelSaveDataForLevel, then counting team deaths, then calling
 * CompleteCurrentLevelSave.
 */
using System;
using System.Collections.Generic;
using MoreMountains.Tools;
using Rewired;
using UnityEngine;

namespace DalviBex.Joggernauts {
    public class MenuPersistentData : PersistentSingleton<MenuPersistentData> {

        #region props
        public GameMode currentMode { get; set; }//mode can be update before we are done loading shared settings, so store it statically
        /// <summary>
        /// Static, so callers need no instance; it checks _instance first, so it returns false
        /// while no instance exists instead of going through Instance.
        /// </summary>
        public static bool IsTVT {
            get { return _instance != null && Instance.currentMode == GameMode.TeamVersusTeam; }
        }

        public LevelID currentLevelID { get; set; }//level can be updated before we are done loading shared settings, so store it statically here

        /// <summary>
        /// -1 means no slot is chosen; the slot queries below test for &gt;= 0 and fall back to
        /// defaults.
        /// </summary>
        private int _currentSaveIndex = -1;
        
        public int CurrentSaveIndex {
            get { return _currentSaveIndex; }
            // Setting the index selects that slot, runs its unlock check and then chooses
            // currentLevelID. It uses the last played level if LevelLookup knows it; otherwise it
            // uses the first level of the highest unlocked world. A last played level that
            // LevelLookup lacks is reset to None so the world rule below runs. If WorldLookup is
            // null, currentLevelID keeps its earlier value.
            protected set {
                _currentSaveIndex = value;
                SaveSlotData = FullSaveFile.slots[_currentSaveIndex];
                SaveSlotData.storyProgress.CheckLevelUnlocks();
                if (SaveSlotData.storyProgress.lastPlayedLevel != LevelID.None) {
                    //set level to whatever the progress says was last played. 
                    //This will allow us to open the last level that was unlocked
                    if(JoggernautsStoryInfo.LevelLookup == null) {
                        Debug.LogWarning("JoggernautsStoryInfo.LevelLookup is null... this might be normal if you are running a level directly in the editor.");
                        SaveSlotData.storyProgress.lastPlayedLevel = LevelID.None;//reset for next lookup
                    } else if (JoggernautsStoryInfo.LevelLookup.ContainsKey(SaveSlotData.storyProgress.lastPlayedLevel)) {
                        currentLevelID = SaveSlotData.storyProgress.lastPlayedLevel;
                    } else {
                        SaveSlotData.storyProgress.lastPlayedLevel = LevelID.None;//reset for next lookup
                        //if last level is invalid, figure out from progress which level they are on
                    }
                }
                
                // Example: lastPlayedLevel is None, hasUnlockedWorld2 is true and
                // hasUnlockedWorld3 is false, so currentLevelID becomes the first level of World2.
                if (SaveSlotData.storyProgress.lastPlayedLevel == LevelID.None) {
                    
                    if (JoggernautsStoryInfo.WorldLookup == null) {
                        Debug.LogWarning("JoggernautsStoryInfo.WorldLookup is null... this might be normal if you are running a level directly in the editor.");
                    }
                    else if (SaveSlotData.storyProgress.hasUnlockedWorld3)
                    {
                        currentLevelID = JoggernautsStoryInfo.WorldLookup[WorldID.World3].GetFirstLevel().identifier;
                    }
                    else if (SaveSlotData.storyProgress.hasUnlockedWorld2)
                    {
                        currentLevelID = JoggernautsStoryInfo.WorldLookup[WorldID.World2].GetFirstLevel().identifier;
                    } else
                    {
                        currentLevelID = JoggernautsStoryInfo.WorldLookup[WorldID.World1].GetFirstLevel().identifier;
                    }
                    
                    
                }

                // Runs on every slot change, so a slot's stored volumes take effect as soon as it
                // is selected.
                SetFMODVolumesBasedOnSaveSlotData();
            }
        }
        public JoggernautsSaveData FullSaveFile { get; private set; }
        public JoggernautsSaveSlotData SaveSlotData { get; private set; }

        /// <summary>
        /// Indexed by Rewired player id in CurrentSaveKeyPairForPlayer, with one entry for each id
        /// from 0 to 3.
        /// </summary>
        protected string[] playerKeyPairs = { 
            "XC",
            "OP",
            "BN",
            "ER"
        };

        protected string singlePlayerKeys = "XCV";
        #endregion

        /// <summary>
        /// FMOD event paths for menu sounds; each static player below skips its sound when its path
        /// is null or empty.
        /// </summary>
        [Header("FMOD")]
        [FMODUnity.EventRef]
        public string menuSFXBackEvent;
        [FMODUnity.EventRef]
        public string menuSFXErrorEvent;
        [FMODUnity.EventRef]
        public string menuSFXButtonSelectionChangeEvent;
        [FMODUnity.EventRef]
        public string menuSFXButtonSelectionPressEvent;


        #region lifecycle
        protected override void Awake() {
            base.Awake();

            // base.Awake decides which instance survives; only that one resets mode and level and
            // loads the save file, so a duplicate never reloads it.
            if(this == _instance) {//was set by persistent singleton
                currentMode = GameMode.None;
                currentLevelID = LevelID.None;
                FullSaveFile = JoggernautsSaveData.LoadFromFs();
            }
        }

        protected void OnDestroy() {
        }
        #endregion

        /// <summary>
        /// Reads SaveSlotData, so a slot must be selected; the music and SFX buses take the slot's
        /// stored volumes.
        /// </summary>
        public void SetFMODVolumesBasedOnSaveSlotData() {
            FMODUnity.RuntimeManager.GetBus("Bus:/Music").setVolume(SaveSlotData.options.musicVolume);
            FMODUnity.RuntimeManager.GetBus("Bus:/SFX").setVolume(SaveSlotData.options.sfxVolume);
            Debug.Log("sfxVolume: " + SaveSlotData.options.sfxVolume + " music: " + SaveSlotData.options.musicVolume);
        }

        #region SFX
        public static void MenuSFXPlayButtonSelectionChanged() {
            if(!string.IsNullOrEmpty(Instance.menuSFXButtonSelectionChangeEvent)) { FMODUnity.RuntimeManager.PlayOneShot(Instance.menuSFXButtonSelectionChangeEvent); }
        }

        public static void MenuSFXPlayButtonSelectionPressed() {
            if (!string.IsNullOrEmpty(Instance.menuSFXButtonSelectionPressEvent)) { FMODUnity.RuntimeManager.PlayOneShot(Instance.menuSFXButtonSelectionPressEvent); }
        }

        public static void MenuSFXPlayBackButtonPressed() {
            if (!string.IsNullOrEmpty(Instance.menuSFXBackEvent)) { FMODUnity.RuntimeManager.PlayOneShot(Instance.menuSFXBackEvent); }
        }

        public static void MenuSFXPlayError() {
            if (!string.IsNullOrEmpty(Instance.menuSFXErrorEvent)) { FMODUnity.RuntimeManager.PlayOneShot(Instance.menuSFXErrorEvent); }
        }
        #endregion SFX

        #region file steup
        /// <summary>
        /// _saveInProgress guards the coroutine; _queueAnotherSave records that at least one save
        /// was requested while it ran.
        /// </summary>
        private bool _saveInProgress;
        private bool _queueAnotherSave;

        /// <summary>
        /// A request made during a save does not start a second coroutine; any number of such
        /// requests collapse into one rerun when the current save ends, and that rerun writes the
        /// latest state.
        /// </summary>
        private void SaveAllData() {
            if (_saveInProgress) {
                _queueAnotherSave = true;
                return;
            }
            StartCoroutine(SaveCoroutine());
        }

        /// <summary>
        /// Shows the saving overlay, waits briefly, writes the whole file, then keeps the overlay
        /// up until the minimum time has passed. After that it hides the overlay and runs one
        /// queued save if any.
        /// </summary>
        private System.Collections.IEnumerator SaveCoroutine() {
            _saveInProgress = true;
            // small min time so quick saves do not just flash the indicator
            float minimumSaveAnimationDuration = 1.9f;
            // Unscaled time, so pausing or slowing the game does not stretch the wait. Example: a
            // save that starts at 10.0 s hides the overlay at 11.9 s or later, even if the write
            // finished at 10.1 s.
            float showUntil = Time.unscaledTime + minimumSaveAnimationDuration;

            PersistentOverlayCanvasManager.Instance.ShowSaving();

            // allow UI a frame to render the indicator
            yield return new WaitForSecondsRealtime(0.08f);

            FullSaveFile.SaveToFs(true);

            while (Time.unscaledTime < showUntil) {
                yield return new WaitForEndOfFrame();
            }

            PersistentOverlayCanvasManager.Instance.HideSaving();

            _saveInProgress = false;
            // The flag is cleared before SaveAllData is called, so the rerun starts with no
            // pending request.
            if (_queueAnotherSave) {
                _queueAnotherSave = false;
                SaveAllData();
            }
        }

        #region slot handling

        /// <summary>
        /// Replaces the slot's options with a new default object and refreshes SaveSlotData. It
        /// does not call SaveAllData, so nothing is written until a later save.
        /// </summary>
        public void ResetCurrentSaveSlotOptions() {
            FullSaveFile.slots[_currentSaveIndex].options = new JoggernautsSaveOptionData();
            SaveSlotData = FullSaveFile.slots[_currentSaveIndex];
        }

        /// <summary>
        /// Uses the CurrentSaveIndex getter, so a slot must be chosen; the whole file is saved, not
        /// only this slot.
        /// </summary>
        public void SaveOptionsForCurrentSaveIndex(JoggernautsSaveOptionData data) {
            Debug.Log("Saving options...");
            FullSaveFile.slots[CurrentSaveIndex].options = data;
            SaveAllData();// no upload
        }

        public bool CurrentSaveWantsRumble() {
            // With no slot selected, rumble defaults to on.
            if (_currentSaveIndex >= 0) { return SaveSlotData.options.wantsRumble; }
            return true;
        }

        public float CurrentSaveCameraShakeMultiplier() {
            // The stored screenshake is doubled. Example: 0.5 gives 1.0, the same value as the
            // no-slot default.
            if (_currentSaveIndex >= 0) { return SaveSlotData.options.screenshake * 2f; }
            return 1.0f;
        }

        public JoggernautsSaveModifiersData CurrentModifiersData() {
            if (_currentSaveIndex >= 0) { return FullSaveFile.slots[_currentSaveIndex].modifiers; }
            // Without a slot, a fresh modifiers object is returned that is held nowhere, so
            // changes to it are not kept.
            return new JoggernautsSaveModifiersData();
        }

        public void SaveModifierData(JoggernautsSaveModifiersData newData) {
            if (_currentSaveIndex < 0) { Debug.LogWarning("attempting to save moifiers data, but no save slot selected."); return; }
            FullSaveFile.slots[_currentSaveIndex].modifiers = newData;
            SaveAllData();// no upload
        }

        public JoggernautsSaveCharacterUnlockData CurrentCharacterUnlockData() {
            if (_currentSaveIndex >= 0) { return FullSaveFile.slots[_currentSaveIndex].characters; }
            // Returns null when no slot is selected, so callers must check.
            return null;
        }

        public bool CurrentSaveSlotHasUnlockedCharacter(CharacterID character) {
            if (_currentSaveIndex >= 0) { return FullSaveFile.slots[_currentSaveIndex].characters.HasUnlockedCharacter(character); }
            return false;
        }

        /// <summary>
        /// Marks an unused slot as created and saves before selecting it. The assignment to
        /// CurrentSaveIndex then runs the setter's level choice and volume update.
        /// </summary>
        public void SetupForSaveSlotAtIndex(int slotIndex) {
            if (!FullSaveFile.slots[slotIndex].hasCreatedSave) {
                FullSaveFile.slots[slotIndex].hasCreatedSave = true;
                SaveAllData();// no upload
            }
            CurrentSaveIndex = slotIndex;
        }

        /// <summary>
        /// Replaces the slot with a fresh object and saves; the current index and SaveSlotData are
        /// left as they were.
        /// </summary>
        public void DeleteSaveSlotAtIndex(int slotIndex) {
            FullSaveFile.slots[slotIndex] = new JoggernautsSaveSlotData();
            SaveAllData();// no upload
        }

        public void SetIntroWatched() {
            // The range check guards the slots array. After the flag is set and the save is
            // started, SaveSlotData is refreshed from the slot; the setters below follow the same
            // steps.
            if (_currentSaveIndex < 0 || _currentSaveIndex >= FullSaveFile.slots.Length) {
                Debug.LogWarning("Cannot set intro watched without a valid save slot.");
                return;
            }
            FullSaveFile.slots[_currentSaveIndex].storyProgress.hasSeenIntro = true;
            SaveAllData();// no upload
            SaveSlotData = FullSaveFile.slots[_currentSaveIndex];
        }

        public void SetOutroWatched() {
            if (_currentSaveIndex < 0 || _currentSaveIndex >= FullSaveFile.slots.Length) {
                Debug.LogWarning("Cannot set outro watched without a valid save slot.");
                return;
            }
            FullSaveFile.slots[_currentSaveIndex].storyProgress.hasSeenOutro = true;
            SaveAllData();// no upload
            SaveSlotData = FullSaveFile.slots[_currentSaveIndex];
        }
        #endregion

        #region level status

        /// <summary>
        /// Progress record of the level being played; SetupLevelSaveDataForLevel sets it and
        /// CompleteCurrentLevelSave writes it back.
        /// </summary>
        private JoggernautsLevelSaveData levelSaveData;
        /// <summary>
        /// Team deaths in the current run only; reset when a level is set up and added to the
        /// stored total on completion.
        /// </summary>
        private int levelSaveCurrentRunTeamDeaths = 0;

        public JoggernautsLevelSaveData LevelSaveDataForLevelID(LevelID level) {
            // Indexes slots with _currentSaveIndex directly, so a slot must be selected.
            return FullSaveFile.slots[_currentSaveIndex].storyProgress.GetSaveDataForLevel(level);
        }

        public void SetupLevelSaveDataForLevel(LevelID level) {
            levelSaveData = FullSaveFile.slots[_currentSaveIndex].storyProgress.GetSaveDataForLevel(level);
            levelSaveCurrentRunTeamDeaths = 0;
        }

        public void UpdateLevelSaveIncrementTeamDeaths() {
            levelSaveCurrentRunTeamDeaths++;
        }

        public Level GetCurrentLevel() {
            // Looks up currentLevelID in LevelLookup, so it needs a level that the table contains.
            return JoggernautsStoryInfo.LevelLookup[currentLevelID];
        }

        public JoggernautsLevelSaveData GetCurrentLevelSaveData() {
            return LevelSaveDataForLevelID(GetCurrentLevel().identifier);
        }

        public bool CurrentSaveHasCompletedLevel(LevelID levelId) {
            // Null SaveSlotData, before any slot is chosen, gives false instead of reading
            // progress.
            if(SaveSlotData == null) {
                return false;
            }
            return SaveSlotData.storyProgress.GetSaveDataForLevel(levelId).didCompleteLevel;
        }

        public int CurrentSaveOrbCount() {
            if (SaveSlotData == null) {
                return 0;
            }
            return SaveSlotData.storyProgress.orbs;
        }

        public int CurrentSaveGoldTrophyCount() {
            // Unlike the two methods above, this and the following queries read SaveSlotData with
            // no null check, so a slot must be selected.
            return SaveSlotData.storyProgress.totalGoldTrophyCount;
        }

        public int CurrentSaveGlowtoniumTrophyCount() {
            return SaveSlotData.storyProgress.totalSecretTrophyCount;
        }

        public bool CurrentSaveHasAllGoldTrophies() {
            return SaveSlotData.storyProgress.HasAllGoldTrophies;
        }

        public bool CurrentSaveHasUnlockedSecretTrophies() {
            // never show when we are in attract mode
            if (AttractModeManager.HasInstance)
                return false;
            return SaveSlotData.storyProgress.hasUnlockedSecretTrophies;
        }



        // this is the coach alert for modifiers
        public bool CurrentSaveNeedsModifiersCoachTip() {
            // True once W1_0111 is completed, until SetHasSeenModifiersCoachTip records that the
            // tip was shown.
            var plainsLevelSaveData = SaveSlotData.storyProgress.GetSaveDataForLevel(LevelID.W1_0111);

            return plainsLevelSaveData.didCompleteLevel  && !SaveSlotData.storyProgress.hasSeenCoachModifiersTip;
        }

        public void SetHasSeenModifiersCoachTip() {
            if (_currentSaveIndex < 0 || _currentSaveIndex >= FullSaveFile.slots.Length) {
                Debug.LogWarning("Cannot set Modifiers Coach Tip without a valid save slot.");
                return;
            }
            FullSaveFile.slots[_currentSaveIndex].storyProgress.hasSeenCoachModifiersTip = true;
            SaveAllData();// no upload
            SaveSlotData = FullSaveFile.slots[_currentSaveIndex];
        }

        public bool CurrentSaveNeedsToShowModifiersAlert() {
            return SaveSlotData.storyProgress.needsToShowModifiersAlert;
        }

        public void SetWhetherNeedsModifiersAlert(bool alert) {
            if (_currentSaveIndex < 0 || _currentSaveIndex >= FullSaveFile.slots.Length) {
                Debug.LogWarning("Cannot set Modifiers Alert Need state without a valid save slot.");
                return;
            }
            // Stores the given value, so this can also clear the alert.
            FullSaveFile.slots[_currentSaveIndex].storyProgress.needsToShowModifiersAlert = alert;
            SaveAllData();// no upload
            SaveSlotData = FullSaveFile.slots[_currentSaveIndex];
        }


         public bool CurrentSaveNeedsHalfTrophiesJoke() {
            // Also false in attract mode, because it depends on
            // CurrentSaveHasUnlockedSecretTrophies.
            return CurrentSaveHasUnlockedSecretTrophies() && !SaveSlotData.storyProgress.hasHeardHalfTrophiesJoke;
        }

        public void SetHasSeenHalfTrophiesJoke() {
            if (_currentSaveIndex < 0 || _currentSaveIndex >= FullSaveFile.slots.Length) {
                Debug.LogWarning("Cannot set Half Trophies Joke without a valid save slot.");
                return;
            }
            FullSaveFile.slots[_currentSaveIndex].storyProgress.hasHeardHalfTrophiesJoke = true;
            SaveAllData();// no upload
            SaveSlotData = FullSaveFile.slots[_currentSaveIndex];
        }

        public bool AnySaveSlotHasUnlockedSecretTrophiesAndSceneAintIntro(GameObject coach) {
            // Compares the coach object's scene name with the enum member's name as text, so the
            // two names must match exactly. Outside that scene it checks every slot, not only the
            // current one, and returns true on the first slot that has secret trophies unlocked.
            if(coach.scene.name == SceneName.Story210_intro.ToString()) { return false;}
            for(int i = 0; i < FullSaveFile.slots.Length; i++) {
                if(FullSaveFile.slots[i].storyProgress.hasUnlockedSecretTrophies) {
                    return true;
                }
            }
            return false;
        }

        public bool CurrentSaveHasAllSecretTrophies() {
            return SaveSlotData.storyProgress.HasAllSecretTrophies;
        }

        public bool CurrentSaveHasAllBonusLevelsCompleted() {
            // Needs exact equality with the story maximum; any lower count gives false.
            return SaveSlotData.storyProgress.totalLevelBonusesCompleted == JoggernautsStoryInfo.MaxBonusesInStory;
        }

        public bool CurrentSaveHasUnlockedWorld2() {
            return SaveSlotData.storyProgress.hasUnlockedWorld2;
        }

        public bool CurrentSaveHasUnlockedWorld3() {
            return SaveSlotData.storyProgress.hasUnlockedWorld3;
        }

        public bool CurrentSaveHasAllShipParts() {
            // Ship parts are judged by the completion of W3_0306 alone.
            return CurrentSaveHasCompletedLevel(LevelID.W3_0306);
        }

        public bool CurrentSaveHasSeenOutro() {
            return SaveSlotData.storyProgress.hasSeenOutro;
        }

        public bool CurrentLevelSaveCompletedWithoutTeamDeaths() {
            // Reads the run counter, so the result only has meaning between
            // SetupLevelSaveDataForLevel and the next setup.
            return levelSaveCurrentRunTeamDeaths == 0;
        }

        public string CurrentSaveKeyPairForPlayer(int rwPlayerId) {
            // rwPlayerId indexes the array directly, so it must be between 0 and 3.
            return this.playerKeyPairs[rwPlayerId];
        }

        public string CurrentSaveSinglePlayerKeys() {
            return singlePlayerKeys;
        }

        public void QuitCurrentLevelEarly() {
            //If they exit the level early, the save will reset their levelSaveData to whatever we had when loading the level.
        }

        /// <summary>
        /// Filled on a level's first completion and cleared by FinishedShowingLevelUnlocks, so the
        /// menu can mark those levels as new until then.
        /// </summary>
        private List<LevelID> newlyUnlockedLevels = new List<LevelID>();
        public bool DidJustUnlockLevel(LevelID levelID) {
            return newlyUnlockedLevels.Contains(levelID);
        }
        public void FinishedShowingLevelUnlocks() {
            newlyUnlockedLevels.Clear();
        }

        public void CompleteCurrentLevelSave(bool withBonusLevel, int orbCount, bool goldA, bool goldB, bool secretA, bool secretB, CharacterID unlockedCharacter) {
            // Needs a selected slot and a prior SetupLevelSaveDataForLevel call for this level.
            // The unlock list is captured before didCompleteLevel is set, so replays of a
            // completed level leave newlyUnlockedLevels unchanged.
            if(!levelSaveData.didCompleteLevel) {
                newlyUnlockedLevels = new List<LevelID>(JoggernautsStoryInfo.LevelLookup[levelSaveData.identifier].unlocksOnComplete);
            }

            levelSaveData.didCompleteLevel = true;
            // Flags are OR-ed so a reward, once earned, stays earned. Example: a gold trophy 1
            // from an earlier run stays true even when goldA is false now.
            levelSaveData.didCompleteBonusLevel = levelSaveData.didCompleteBonusLevel || withBonusLevel;
            if (levelSaveCurrentRunTeamDeaths == 0) { levelSaveData.didCompleteWithoutTeamDeath = true; }
            // A no-death run is recorded for good, and the run's deaths still add to the total.
            // Example: 3 earlier deaths plus 2 now gives 5.
            levelSaveData.totalNumberOfTeamDeaths += levelSaveCurrentRunTeamDeaths;
            if (unlockedCharacter != CharacterID.C_None) { FullSaveFile.slots[_currentSaveIndex].characters.UnlockCharacter(unlockedCharacter); }
            levelSaveData.didCompleteWithGoldTrophy1 = levelSaveData.didCompleteWithGoldTrophy1 || goldA;
            levelSaveData.didCompleteWithGoldTrophy2 = levelSaveData.didCompleteWithGoldTrophy2 || goldB;
            levelSaveData.didCompleteWithSecretTrophy1 = levelSaveData.didCompleteWithSecretTrophy1 || secretA;
            levelSaveData.didCompleteWithSecretTrophy2 = levelSaveData.didCompleteWithSecretTrophy2 || secretB;
            // Merges the updated level record into the slot's story progress before the save.
            FullSaveFile.slots[_currentSaveIndex].UpdateStoryWithLevelSaveData(levelSaveData);
            // Orbs are overwritten with orbCount, not added, so callers pass the new total.
            FullSaveFile.slots[_currentSaveIndex].storyProgress.orbs = orbCount;
            SaveAllData();
        }
        #endregion
        #endregion

    }
}
