/*
 * Shows one visual state of a character slot by activating a single child object: locked,
 * unselected, or the colour chosen for it. An OK overlay tinted to a colour can also be shown.
 * Each setup call first turns every state off through AllOff, so only the requested one stays
 * visible. When isWoL is set, the slot uses White and Black from wolColorParents instead of the
 * four colour parents.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MoreMountains.Tools;
namespace DalviBex.Joggernauts
{
	public class MenuCharacterButton : MonoBehaviour
	{
		public CharacterID character;
		public GameObject lockedParent;
		public GameObject unselectedParent;
		public GameObject redParent;
		public GameObject blueParent;
		public GameObject greenParent;
		public GameObject purpleParent;
		public GameObject okParent;
		public JoggernautsPlayableCharacter playableCharacterPrefab;

		[Space(10)]
		public bool isWoL;
		public GameObject[] wolColorParents;
		public JoggernautsPlayableCharacter[] wolPlayableCharacterPrefabs;

		public void SetupForColor(CharacterColor color)
		{
			AllOff();

			// A colour outside the slot's scheme, such as Red on a WoL slot, matches no case and
			// leaves everything off after AllOff.
			if (isWoL) {
				switch(color) {
					case CharacterColor.White:
					wolColorParents[0].SetActive(true);
					break;

					case CharacterColor.Black:
					wolColorParents[1].SetActive(true);
					break;

					case CharacterColor.None:
					unselectedParent.SetActive(true);
					break;
				}
			}else{
				switch(color) {
					case CharacterColor.Red:
					redParent.SetActive(true);
					break;

					case CharacterColor.Blue:
					blueParent.SetActive(true);
					break;

					case CharacterColor.Green:
					greenParent.SetActive(true);
					break;

					case CharacterColor.Purple:
					purpleParent.SetActive(true);
					break;

					case CharacterColor.None:
					unselectedParent.SetActive(true);
					break;
				}
			}
		}

		public void SetupForOk(bool ok, Color color)
		{
			okParent.SetActive(ok);
			if (ok) {
				Image okImage = okParent.GetComponent<Image>();
				if (isWoL) {
					// WoL slots ignore the colour passed in and use black.
					color = Color.black;
				}
				// Alpha is forced to 0.75 for any input colour, so the overlay stays partly
				// transparent.
				color.a = 0.75f;
				okImage.color = color;
			}
		}

		public void SetupForLocked(){
			AllOff();
			lockedParent.SetActive(true);
		}

		void AllOff() {
			lockedParent.SetActive(false);
			unselectedParent.SetActive(false);
			redParent.SetActive(false);
			blueParent.SetActive(false);
			greenParent.SetActive(false);
			purpleParent.SetActive(false);
			okParent.SetActive(false);

			// When isWoL is set, wolColorParents must hold at least two entries: index 0 for White
			// and index 1 for Black.
			if (isWoL) {
				wolColorParents[0].SetActive(false);
				wolColorParents[1].SetActive(false);
			}
		}

	}
}
