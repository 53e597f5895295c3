/*
 * Draws one trophy-list row: the level's short name, its full name once it is both unlocked and
 * affordable in gold trophies, and its trophy icons. Sprites and the locked colour come from the
 * calling MenuTrophiesManager. Platinum icons appear only once the current save has unlocked
 * secret trophies. An empty row hides every element, and setting up a level shows them all again
 * first.
 */
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace DalviBex.Joggernauts
{
    public class MenuTrophiesRow : MonoBehaviour
    {
        public Text levelAbbr;
        public Text levelName;
        public Image trophyGold1;
        public Image trophyGold2;
        public Image trophyPlatinum1;
        public Image trophyPlatinum2;

        void ShowEverything(bool shouldShow)
        {
            levelAbbr.gameObject.SetActive(shouldShow);
            levelName.gameObject.SetActive(shouldShow);
            trophyGold1.gameObject.SetActive(shouldShow);
            trophyGold2.gameObject.SetActive(shouldShow);
            trophyPlatinum1.gameObject.SetActive(shouldShow);
            trophyPlatinum2.gameObject.SetActive(shouldShow);
        }

        /// <summary>
        /// Turns everything on first, so a row that was emptied for an earlier world shows again.
        /// </summary>
        public void SetupForLevelSaveData(Level level, MenuTrophiesManager manager)
        {
            JoggernautsLevelSaveData saveData = MenuPersistentData.Instance.LevelSaveDataForLevelID(level.identifier);
            ShowEverything(true);

            levelAbbr.text = level.displayAbbr;
            // The name is shown only when the level is unlocked and the save's gold trophy count
            // is at least requiredTrophies; otherwise it shows "???" in the locked colour.
            if (saveData.didUnlockLevel && level.requiredTrophies <= MenuPersistentData.Instance.CurrentSaveGoldTrophyCount())
            {
                levelName.text = level.DisplayName();
                levelName.color = Color.white;
            }
            else
            {
                levelName.text = "???";
                levelName.color = manager.deemphasisOrLockedColor;
            }

            if (saveData.didCompleteWithGoldTrophy1)
            {
                trophyGold1.sprite = manager.trophyGoldCompleted;
                // SetNativeSize follows each sprite change, because the completed and missing
                // sprites may differ in size.
                trophyGold1.SetNativeSize();
            }
            else
            {
                trophyGold1.sprite = manager.trophyMissing;
                trophyGold1.SetNativeSize();
            }

            if (saveData.didCompleteWithGoldTrophy2)
            {
                trophyGold2.sprite = manager.trophyGoldCompleted;
                trophyGold2.SetNativeSize();
            }
            else
            {
                trophyGold2.sprite = manager.trophyMissing;
                trophyGold2.SetNativeSize();
            }

            // Without secret trophies unlocked, both platinum icons are hidden and their sprites
            // are left unchanged.
            if (MenuPersistentData.Instance.CurrentSaveHasUnlockedSecretTrophies())
            {
                trophyPlatinum1.gameObject.SetActive(true);
                trophyPlatinum2.gameObject.SetActive(true);

                if (saveData.didCompleteWithSecretTrophy1)
                {
                    trophyPlatinum1.sprite = manager.trophyPlatinumCompleted;
                    trophyPlatinum1.SetNativeSize();
                }
                else
                {
                    trophyPlatinum1.sprite = manager.trophyMissing;
                    trophyPlatinum1.SetNativeSize();
                }

                if (saveData.didCompleteWithSecretTrophy2)
                {
                    trophyPlatinum2.sprite = manager.trophyPlatinumCompleted;
                    trophyPlatinum2.SetNativeSize();
                }
                else
                {
                    trophyPlatinum2.sprite = manager.trophyMissing;
                    trophyPlatinum2.SetNativeSize();
                }
            }
            else
            {
                trophyPlatinum1.gameObject.SetActive(false);
                trophyPlatinum2.gameObject.SetActive(false);
            }
        }

        public void SetupEmpty()
        {
            ShowEverything(false);
        }
    }
}
