/*
 * Static lists of player colors and character IDs, plus the fixed color rotation. Each call builds
 * a new array, so callers may change a result without affecting later calls.
 */
using UnityEngine;


namespace DalviBex.Joggernauts
{
	public class JoggernautsCharacterInfo : MonoBehaviour {
		public static CharacterColor[] Colors() {
			var ret_val = new CharacterColor[] {
				CharacterColor.Red,
				CharacterColor.Blue,
				CharacterColor.Green,
				CharacterColor.Purple,
			};

			return ret_val;
		}

		// Includes colors to be used for internal flags, should not be used for IDing different players
		public static CharacterColor[] ColorsInternal() {
			// Adds White and Black after the four player colors, in the same order as Colors.
			var ret_val = new CharacterColor[] {
				CharacterColor.Red,
				CharacterColor.Blue,
				CharacterColor.Green,
				CharacterColor.Purple,
				CharacterColor.White,
				CharacterColor.Black,
			};

			return ret_val;
		}

		public static CharacterColor[] DefaultTeamColors() {
			// Default team colors are exactly the four player colors, in the same order.
			return Colors();
		}

		public static CharacterID[] Characters() {
			var ret_val = new CharacterID[] {
				CharacterID.C_3Eyes,
				CharacterID.C_Antlers,
				CharacterID.C_Chicken,
				CharacterID.C_Fish,
				CharacterID.C_Gas,
                CharacterID.C_Midnight,
				CharacterID.C_Blob,
				CharacterID.C_Star,
				CharacterID.C_Visor,
				CharacterID.C_WoLBoy,
				CharacterID.C_WoLGirl,
				CharacterID.C_CmdrVideo,
				CharacterID.C_Hue,
				CharacterID.C_Val,
				CharacterID.C_EyeKart,
				CharacterID.C_Whale,
			};

			return ret_val;
		}

		/// <summary>
		/// The four starting characters; each also appears in Characters.
		/// </summary>
		public static CharacterID[] DefaultTeamCharacters() {
			var ret_val = new CharacterID[] {
				CharacterID.C_3Eyes,
				CharacterID.C_Antlers,
				CharacterID.C_Blob,
				CharacterID.C_Chicken,
			};

			return ret_val;
		}

		/// <summary>
		/// These six are the characters JoggernautsSaveCharacterUnlockData keeps flags for; any
		/// other ID counts as unlocked there.
		/// </summary>
		public static CharacterID[] UnlockableCharacters() {
			var ret_val = new CharacterID[] {
				CharacterID.C_Fish,
				CharacterID.C_Gas,
				CharacterID.C_Visor,
				CharacterID.C_EyeKart,
				CharacterID.C_Whale,
				CharacterID.C_CmdrVideo,
			};

			return ret_val;
		}

		/// <summary>
		/// Cycles Red, Blue, Green, Purple and back to Red; None, White, Black and any other value
		/// give None.
		/// </summary>
		public static CharacterColor ColorAfterColor(CharacterColor color) {
			switch (color) {
				case CharacterColor.Red:
					return CharacterColor.Blue;
				case CharacterColor.Blue:
					return CharacterColor.Green;
				case CharacterColor.Green:
					return CharacterColor.Purple;
				case CharacterColor.Purple:
					return CharacterColor.Red;

				case CharacterColor.None:
				default:
					return CharacterColor.None;
			}
		}
	}
}
