/*
 * Holds per-character FMOD event paths and lets gameplay code play the one matching a sound type
 * at a given position. It does this through the GuestAudio component found on the playable
 * character.
 */
using System;
using UnityEngine;
using FMODUnity;

namespace DalviBex.Joggernauts
{
	public class GuestAudio : MonoBehaviour
	{
		[Header("FMOD")]

		[EventRef]
		public string orbPickup;

		[EventRef]
		public string heartPickup;

		[EventRef]
		public string trophyPickup;

		[EventRef]
		public string glowtoniumTrophyPickup;

		[EventRef]
		public string dyingWorm;

		[EventRef]
		public string dyingWaggler;

		[EventRef]
		public string solidifyPlatform;

		[EventRef]
		public string frogBounce;

		[EventRef]
		public string lever;

		// returns boolean indicating success 
		public static Boolean PlayGuest(Transform src, JoggernautsPlayableCharacter playableCharacter, GuestAudioType audioType)
		{
			if(playableCharacter == null) {
				return false;
			}

			// The component has to be on the character's own object; GetComponent does not look in
			// children.
			GuestAudio script = playableCharacter.GetComponent<GuestAudio>();
			if(script == null) {
				return false;
			}

			String name = null;
			switch(audioType) {
				case GuestAudioType.Orb:
				name = script.orbPickup;
				break;
				case GuestAudioType.Heart:
				name = script.heartPickup;
				break;
				case GuestAudioType.Trophy:
				name = script.trophyPickup;
				break;
				case GuestAudioType.GlowtoniumTrophy:
				name = script.glowtoniumTrophyPickup;
				break;
				case GuestAudioType.DyingWorm:
				name = script.dyingWorm;
				break;
				case GuestAudioType.DyingWaggler:
				name = script.dyingWaggler;
				break;
				case GuestAudioType.SolidifyPlatform:
				name = script.solidifyPlatform;
				break;
				case GuestAudioType.FrogBounce:
				name = script.frogBounce;
				break;
				case GuestAudioType.Lever:
				name = script.lever;
				break;

				default:
				break;
			}

			// An unassigned path returns false instead of playing, and so does a type with no
			// case, which leaves name null.
			if(String.IsNullOrEmpty(name)) {
				return false;
			}

			// The sound plays at the source transform's position, not at the character's.
			RuntimeManager.PlayOneShot(name, src.position);

			return true;
		}

	}
}
