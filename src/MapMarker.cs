using UnityEngine;

namespace DalviBex.Joggernauts
{
	// A level's marker on the overmap: shows one look for the state of its MenuLevelButton.
	public class MapMarker : MonoBehaviour
	{
		public GameObject lockedLook;
		public GameObject unlockedLook;
		public GameObject completedLook;
		public GameObject gateLook;
		public GameObject podLook;

		public virtual void SetupForData(MenuLevelButton button)
		{
			bool unlocked = button.IsUnlocked();
			bool completed = button.IsCompleted();

			// A gate is completed (open) once enough gold trophies are held; until then it shows its gate look.
			SetLook(lockedLook, !button.isGate && !unlocked);
			SetLook(unlockedLook, !button.isGate && unlocked && !completed);
			SetLook(completedLook, completed);
			SetLook(gateLook, button.isGate && !completed);
			SetLook(podLook, button.isPodSpecial);
		}

		protected virtual void SetLook(GameObject look, bool show)
		{
			if (look != null)
			{
				look.SetActive(show);
			}
		}
	}
}
