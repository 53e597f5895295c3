/*
 * Fills one keyboard slot of the multiplayer pause guide for a team member: its two keys, a slot
 * sprite indexed by the member's Rewired id, and a single color bubble.
 */
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.Tools;


namespace DalviBex.Joggernauts {
    public class MenuPauseInstructionKeyboardMultiplayer : MonoBehaviour {
        public Sprite[] playerKeyboardSlotSprites;
        public GameObject[] colorBubbles;

        public Text leftKey;
        public Text rightKey;

        public void SetupForMember(JoggernautsTeamMember member) {
			string keys = MenuPersistentData.Instance.CurrentSaveKeyPairForPlayer(member.rewiredPlayerId);
			// The key-pair string must have at least two characters: the first is the left key and
			// the second the right key.
			leftKey.text = keys.Substring(0,1);
			rightKey.text = keys.Substring(1,1);
			GetComponent<Image>().sprite = playerKeyboardSlotSprites[member.rewiredPlayerId];
            foreach (GameObject bubble in colorBubbles) {
                bubble.SetActive(false);
            }
            CharacterColor labelColor = member.color;
            if(member.IsWoL()) labelColor = member.GetWoLColor();
            // Bubbles are indexed one below the numeric color, unlike the pause manager's labels,
            // and a WoL member uses its WoL color.
            colorBubbles[(int)labelColor - 1].SetActive(true);
		}
    }
}
