/*
 * Shows trophy progress for one story world at a time, and horizontal input cycles through the
 * worlds in both directions with wraparound. For each world it sets the header and fills the rows
 * in order with that world's trophy levels, leaving any extra rows empty. Each row reads the
 * manager's sprites and locked colour to draw itself. Start draws the first world and selects the
 * back button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DalviBex.Joggernauts
{
    public class MenuTrophiesManager : ManagedOverlaidMenu, IManagedOverlaidMenu
    {
        public Text headerText;
        public Sprite trophyGoldCompleted;
        public Sprite trophyPlatinumCompleted;
        public Sprite trophyMissing;
        public Color deemphasisOrLockedColor;
        public MenuTrophiesRow[] rows;
        public GameObject backButton;

        private int _worldIndex;

        protected override void Awake()
        {
            base.Awake();
        }

        private void Start()
        {
            ShowTrophyListForTrophyIndex();
            EventSystem.current.SetSelectedGameObject(backButton);
        }

        /// <summary>
        /// Overridden with no body, so the base class's setup of who controls the menu does not
        /// run.
        /// </summary>
        protected override void SetupWhoCanControlMenu()
        {
        }

        protected override bool HandlePlayerInput(Rewired.Player rwPlayer)
        {
            // Input the base class consumes is not also read as world paging.
            if (!base.HandlePlayerInput(rwPlayer))
            {
                return false;
            }

            if (rwPlayer.GetButtonDown(RwAction.UIHorizontal))
            {
                // Moving past the last world wraps to the first. For example, with 5 worlds, index
                // 4 becomes 5, which is over 4, so it resets to 0.
                _worldIndex++;
                if (_worldIndex > JoggernautsStoryInfo.NumberOfWorlds - 1)
                {
                    _worldIndex = 0;
                }

                MenuPersistentData.MenuSFXPlayButtonSelectionChanged();
                ShowTrophyListForTrophyIndex();
                return false;
            }
            if (rwPlayer.GetNegativeButtonDown(RwAction.UIHorizontal))
            {
                _worldIndex--;
                if (_worldIndex < 0)
                {
                    // With 5 worlds, index -1 becomes 5 + (-1) = 4, the last world.
                    _worldIndex = JoggernautsStoryInfo.NumberOfWorlds + _worldIndex;
                }

                MenuPersistentData.MenuSFXPlayButtonSelectionChanged();
                ShowTrophyListForTrophyIndex();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rows are filled only with levels flagged trophyStoryLevel, skipping the rest, and rows
        /// left after the last match are emptied. For example, with levels [T, F, T] and three
        /// rows, row 0 gets level 0, row 1 skips level 1 and gets level 2, and row 2 is empty.
        /// </summary>
        private void ShowTrophyListForTrophyIndex()
        {
            WorldID worldId = JoggernautsStoryInfo.AllWorldIDs()[_worldIndex];
            World world = JoggernautsStoryInfo.WorldLookup[worldId];
            headerText.text = world.abbr + ": " + world.name.ToUpper();

            Level[] levels = world.levels;
            int levelIndex = 0;
            foreach (MenuTrophiesRow row in rows)
            {
                while (levelIndex < levels.Length && !levels[levelIndex].trophyStoryLevel)
                {
                    levelIndex++;
                }
                if (levelIndex < levels.Length)
                {
                    row.SetupForLevelSaveData(levels[levelIndex], this);
                }
                else
                {
                    row.SetupEmpty();
                }
                // Advances past the level just used, so the next row looks for the next match.
                levelIndex++;
            }
        }
    }
}
