/*
 * Secret variant of Trophy. It stays locked until the save slot has unlocked secret trophies, and
 * it checks the secret-trophy flags instead of the gold ones.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
	public class TrophyGlowtonium : Trophy
	{
		public TrophyGlowtonium()
			: base()
		{
			// Setting this in the constructor makes it true before the base Awake pairs trophies
			// by kind.
			_isSecret = true;
		}

		protected override void Awake()
		{
			base.Awake();

			// This only sets the visuals. Picking is gated separately by the IsLocked override,
			// which ignores any Bubbleable.
			SetLocked(!MenuPersistentData.Instance.CurrentSaveHasUnlockedSecretTrophies());
		}

		protected override bool IsLocked()
		{
			return !MenuPersistentData.Instance.CurrentSaveHasUnlockedSecretTrophies();
		}

		protected override bool DidAlreadyDoneGot()
		{
			if (!_isTrophyB 
			    && _saveDataThisFrame.didCompleteWithSecretTrophy1) {
				return true;
			}
			if (_isTrophyB 
			    && _saveDataThisFrame.didCompleteWithSecretTrophy2)
			{
				return true;
			}

			return false;
		}
	}
}
