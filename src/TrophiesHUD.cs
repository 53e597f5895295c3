/*
 * Shows two gold trophy slots, two secret slots only when the current save has unlocked secret
 * trophies, and a character slot, each as a full or empty sprite. UpdateList first sets which
 * slots and dividers are visible, then assigns sprites only to the visible ones.
 */
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
	public class TrophiesHUD : MonoBehaviour
	{
		public Sprite fullTrophy;
		public Sprite emptyTrophy;
		public GameObject glowDivider;
		/// <summary>
		/// Indexes 0 and 1 are the gold slots and 2 and 3 the secret slots, so the array must hold
		/// at least four.
		/// </summary>
		public Image[] trophySlots;

		public Sprite fullCharacter;
		public Sprite emptyCharacter;
		public GameObject characterDivider;
		public Image characterSlot;

		public virtual void Start()
		{
		}

		public void SetActive(bool visible)
		{
			this.gameObject.SetActive(visible);
		}

		protected void ShowRightStuff(bool hasTrophies, bool hasGlow, bool hasCharacter)
		{
			trophySlots[0].gameObject.SetActive(hasTrophies);
			trophySlots[1].gameObject.SetActive(hasTrophies);
			glowDivider.SetActive(hasTrophies && hasGlow);
			trophySlots[2].gameObject.SetActive(hasTrophies && hasGlow);
			trophySlots[3].gameObject.SetActive(hasTrophies && hasGlow);

			// With hasTrophies false the character slot can still show, but without its divider.
			characterDivider.SetActive(hasTrophies && hasCharacter);
			characterSlot.gameObject.SetActive(hasCharacter);
		}

		public void UpdateList(bool goldA, bool goldB, bool secretA, bool secretB, bool hasTrophies = true, bool hasCharacter=false, bool characterA=false)
		{
			ShowRightStuff(hasTrophies, MenuPersistentData.Instance.CurrentSaveHasUnlockedSecretTrophies(), hasCharacter);

			if (hasTrophies)
            {
				trophySlots[0].sprite = goldA ? fullTrophy : emptyTrophy;
				trophySlots[1].sprite = goldB ? fullTrophy : emptyTrophy;
				if (MenuPersistentData.Instance.CurrentSaveHasUnlockedSecretTrophies())
				{
					trophySlots[2].sprite = secretA ? fullTrophy : emptyTrophy;
					trophySlots[3].sprite = secretB ? fullTrophy : emptyTrophy;
				}
			}
			if (hasCharacter)
            {
				characterSlot.sprite = characterA ? fullCharacter : emptyCharacter;
			}
		}
	}
}
