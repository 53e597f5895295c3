/*
 * Draws a health row by giving each image in a fixed slot array one of three sprites, or by hiding
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalviBex.Joggernauts
{
    public class HeartsHUD : MonoBehaviour
    {
        public Sprite fullHeart;
        public Sprite emptyHeart;
        public Sprite teamRiskHeart;
        public Image[] heartSlots;

        public void SetActive(bool visible)
        {
            gameObject.SetActive(visible);
        }

        /// <summary>
        /// Slots below numFull get the full or team-risk sprite, slots up to maxFull get the empty
        /// one, and the rest are hidden; for example, numFull 2 and maxFull 4 with six slots gives
        /// two full, two empty and two hidden.
        /// </summary>
        public void UpdateHearts(int numFull, int maxFull, bool teamRisk = false)
        {
            for (int i = 0; i < heartSlots.Length; i++)
            {
                if (i < numFull)
                {
                    heartSlots[i].sprite = teamRisk ? teamRiskHeart : fullHeart;
                    heartSlots[i].gameObject.SetActive(true);
                }
                else if (i < maxFull)
                {
                    heartSlots[i].sprite = emptyHeart;
                    heartSlots[i].gameObject.SetActive(true);
                }
                else
                {
                    heartSlots[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
