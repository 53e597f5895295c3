/*
 * Per-slot option values saved with the slot: milkshake, volumes, rumble and screenshake, with
 * their starting defaults.
 */
using UnityEngine;


namespace DalviBex.Joggernauts
{
	[System.Serializable]
    public class JoggernautsSaveOptionData {
		public float milkshake;
		public float musicVolume = 1f;
		public float sfxVolume = 1f;
		public bool wantsRumble = true;
		public float screenshake = 0.5f;
    }
}
