/*
 * Draws one slot of the controller-join screen. SetupForConfirmedState switches between the filled
 * (on) and empty (off) looks and, when given a keyboard player id, fills in that player's two
 * saved keys. SetupForPlayerJoystick sets the indicator sprite and shows the icon group that
 * matches the joystick type.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MoreMountains.Tools;
using Rewired;

namespace DalviBex.Joggernauts {
	public class MenuControllerButton : MonoBehaviour {
		/// <summary>
		/// MenuControllersManager reads this to find the next empty slot and to check a slot before
		/// dropping its member.
		/// </summary>
		public bool IsFilled {get; protected set;}

		public GameObject onParent;
		public GameObject offParent;
		public GameObject gamepadProControllerParent;
		public GameObject gamepadJoyConPairParent;
		public GameObject gamepadJoyConSingleParent;
		public GameObject keysParent;
		public Image playerIndicator;

		public GameObject offPCKeys;
		public GameObject offPCStart;
		public Text offLeftKey;
		public Text offRightKey;
		public Text onLeftKey;
		public Text onRightKey;

		/// <summary>
		/// A keyboardRwPlayerId below 0, which is the default, leaves the key labels and PC prompts
		/// as they were.
		/// </summary>
		public virtual void SetupForConfirmedState(bool isFilled, int keyboardRwPlayerId = -1) {
			IsFilled = isFilled;
			
			if (IsFilled) {
				onParent.SetActive(true);
				offParent.SetActive(false);
			} else {
				onParent.SetActive(false);
				offParent.SetActive(true);
			}
			
			if (keyboardRwPlayerId >= 0) {
				Player rwPlayer = ReInput.players.GetPlayer(keyboardRwPlayerId);

				// A keyboard player with no joystick gets the key prompt; one that also has a
				// joystick gets the Start prompt.
				if (rwPlayer.controllers.joystickCount == 0) {
					offPCKeys.SetActive(true);
					offPCStart.SetActive(false);
				} else {
					offPCKeys.SetActive(false);
					offPCStart.SetActive(true);
				}

				string key = MenuPersistentData.Instance.CurrentSaveKeyPairForPlayer(keyboardRwPlayerId);
				// The saved key pair must be at least two characters long: the first goes on both
				// left labels and the second on both right labels.
				offLeftKey.text = key.Substring(0, 1);
				offRightKey.text = key.Substring(1, 1);
				onLeftKey.text = key.Substring(0, 1);
				onRightKey.text = key.Substring(1, 1);
			}
		}

		public virtual void SetupForPlayerJoystick(Sprite indicatorSprite, JoystickType type) {
			// A null sprite keeps the current indicator.
			if (indicatorSprite) {
				playerIndicator.sprite = indicatorSprite;
			}

			// Each listed case activates exactly one of the four icon groups, with JoyConPair and
			// JoyConAttached sharing the pair icon; a type not listed leaves the groups as they
			// were.
			switch (type) {
				case JoystickType.Keyboard:
					gamepadJoyConPairParent.SetActive(false);
					gamepadJoyConSingleParent.SetActive(false);
					gamepadProControllerParent.SetActive(false);
					keysParent.SetActive(true);
					break;
				case JoystickType.JoyConPair:
				case JoystickType.JoyConAttached:
					gamepadJoyConPairParent.SetActive(true);
					gamepadJoyConSingleParent.SetActive(false);
					gamepadProControllerParent.SetActive(false);
					keysParent.SetActive(false);
					break;
				case JoystickType.JoyConSingle:
					gamepadJoyConPairParent.SetActive(false);
					gamepadJoyConSingleParent.SetActive(true);
					gamepadProControllerParent.SetActive(false);
					keysParent.SetActive(false);
					break;
				case JoystickType.ProOrPC:
					gamepadJoyConPairParent.SetActive(false);
					gamepadJoyConSingleParent.SetActive(false);
					gamepadProControllerParent.SetActive(true);
					keysParent.SetActive(false);
					break;
			}
		}
	}
}
