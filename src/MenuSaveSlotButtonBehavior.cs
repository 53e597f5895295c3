/*
 * Shows one save slot on the slot menu. It scales up while selected and records isSelected, which
 * MenuSaveSlotManager reads to pick the slot to delete. It also fills its labels from a slot's
 * data.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DalviBex.Joggernauts {

    public class MenuSaveSlotButtonBehavior : MonoBehaviour, ISelectHandler, IDeselectHandler {

        public int slotIndex = 0;
        public GameObject hasSaveParent, noSaveParent;
        public Text percentLabel;
        public GameObject platinumTrophyObj;
        public Text goldTrophyCountLabel;
        public Text platinumTrophyCountLabel;
        public Image levelThumb;
        public bool isSelected = false;
        public float selectScale;

        public void OnSelect(BaseEventData eventData) {
            transform.localScale = new Vector3(selectScale, selectScale, selectScale);
            isSelected = true;
        }

        public void OnDeselect(BaseEventData eventData) {
            transform.localScale = new Vector3(1, 1, 1);
            isSelected = false;
        }

        public void SetupForJoggernautsSaveSlotData(JoggernautsSaveSlotData data) {
            // A created slot shows its percent and gold count, plus the secret count once secret
            // trophies are unlocked; an unused slot shows only the empty pane.
            if (data.hasCreatedSave) {//has save
                hasSaveParent.SetActive(true);
                noSaveParent.SetActive(false);
                percentLabel.text = data.totalCompletePercent.ToString() + "%" ;
                goldTrophyCountLabel.text = data.storyProgress.totalGoldTrophyCount.ToString();
                if (data.storyProgress.hasUnlockedSecretTrophies) {
                    platinumTrophyObj.SetActive(true);
                    platinumTrophyCountLabel.text = data.storyProgress.totalSecretTrophyCount.ToString();
                } else {
                    platinumTrophyObj.SetActive(false);
                }
                // World progress counts from 1. Example: a value of 1 selects worldThumbs[0].
                levelThumb.sprite = MenuSaveSlotManager.Instance.worldThumbs[data.GetWorldProgressAsInt() - 1];

            } else {//no save
                hasSaveParent.SetActive(false);
                noSaveParent.SetActive(true);
            }
        }

    }

}
