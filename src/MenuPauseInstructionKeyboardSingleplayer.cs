/*
 * Each time it is enabled, shows the single player's left, center and right keys from the first
 * three characters of the saved key string, which must be at least that long.
 */
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.Tools;


namespace DalviBex.Joggernauts {
    public class MenuPauseInstructionKeyboardSingleplayer : MonoBehaviour {
        public Text leftKey;
        public Text centerKey;
        public Text rightKey;

        private void OnEnable() {
            string keys = MenuPersistentData.Instance.CurrentSaveSinglePlayerKeys();
            leftKey.text = keys.Substring(0,1);
            centerKey.text = keys.Substring(1,1);
            rightKey.text = keys.Substring(2,1);
        }
	}
}
