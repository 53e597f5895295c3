/*
 * Holds the queue of scenes to show after a level, plus the unlock flags that MenuPostLevelManager
 * reads. Scenes are added first, then read one per call until the end returns SceneName.None.
 * Destroying the object ends the sequence, so a new instance starts with an empty queue at index
 * -1.
 */
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;

namespace DalviBex.Joggernauts {

    public class MenuPostlevelSceneManager : PersistentSingleton<MenuPostlevelSceneManager> {

        private int sceneListIndex = -1;
        private List<SceneName> sceneList;
        public CharacterID unlockedCharacter = CharacterID.C_None;
        public WorldID finishedWorld = WorldID.None;
        public bool needsToShowCharacterUnlock = false;
        public bool needsToShowShipPartUnlock = false;
        public bool needsToShowGlowtoniumUnlock = false;
        public bool needsToShowAllBonusLevelsUnlock = false;
        public CharacterColor unlockedCharacterColor;

        /// <summary>
        /// Adds exactly one trophy scene: all secret before all gold, and all gold before
        /// incomplete.
        /// </summary>
        public void SetupForCurrentSaveSlotOutro() {
            if (sceneList == null) {sceneList = new List<SceneName>();}
            if(MenuPersistentData.Instance.CurrentSaveHasAllSecretTrophies()) {
                sceneList.Add(SceneName.Story280_trophiesAllSecret);
            } else if(MenuPersistentData.Instance.CurrentSaveHasAllGoldTrophies()) {
                sceneList.Add(SceneName.Story270_trophiesAllGold);
            } else {
                sceneList.Add(SceneName.Story260_trophiesIncomplete);
            }
        }

        public void AddPostlevelScene(SceneName scene) {
            if (sceneList == null) { sceneList = new List<SceneName>();}
                sceneList.Add(scene);
        }
        
        public SceneName SceneNameForNextPostlevelScene() {
            // Advances before reading. Example: with two scenes queued, the calls return the
            // first, the second, then None.
            sceneListIndex++;
            if (sceneListIndex >= sceneList.Count) { return SceneName.None; }
            return sceneList[sceneListIndex];
        }

        public void PostlevelSequenceCompleted() {
            Destroy(this.gameObject);//also destroys reference to list
        }
    }

}
