/*
 * When any save slot has unlocked secret trophies outside the intro scene, this swaps the "no key"
 * object for the "has key" object each time it is enabled.
 */
using UnityEngine;

namespace DalviBex.Joggernauts {
    public class CoachKeyChain : MonoBehaviour {
        public GameObject heGotKeyYouDont;

        public GameObject okFineYouHaveKey;

        private void OnEnable() {
            if (MenuPersistentData.Instance.AnySaveSlotHasUnlockedSecretTrophiesAndSceneAintIntro(gameObject)) {
                heGotKeyYouDont.SetActive(false);
                okFineYouHaveKey.SetActive(true);
            }
        }
    }

}
