/*
 * Drives one level node on the overworld map. Start loads the level's save data once, draws its
 * marker, and either disables a locked button or links it to its unlocked neighbours. Selection
 * moves the map camera, informs the overmap manager and, about 1/6 s later, hands this button the
 * shared hotPotato. A press opens the level only if this button already holds it; otherwise the
 * press only claims it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.Tools;
using Rewired;
using UnityEngine.EventSystems;

namespace DalviBex.Joggernauts {
	public class MenuLevelButton : MonoBehaviour, ISelectHandler {
		public LevelID levelIdentifier;
		public JoggernautsLevelSaveData SaveData {get; protected set;}
		public Level Level {get; protected set;}

		public MapMarker mapMarker;
		public bool isPodSpecial = false;
		public bool isGate = false;
		
		public LevelID gateIsFor;

		[Space(10f)]
		public MenuLevelButton up;
		public MenuLevelButton down;
		public MenuLevelButton left;
		public MenuLevelButton right;

		private Button _actualButton;
		private bool _allowPress = true;
		/// <summary>
		/// Shared by all level buttons: the button whose next press opens its level.
		/// </summary>
		private static GameObject hotPotato;

		public Button Button {
			get {
				return _actualButton;
			}
		}
		
		void Awake() {
			_actualButton = GetComponent<Button>();
		}

		void Start() {
			SetupForData();

			_actualButton.onClick.AddListener(ButtonPressed);
		}

		private void ButtonPressed() {
			// Gates never open a level, and SetInteractable(false) also blocks presses.
			if (isGate || !_allowPress) {
				return;
			}

			if (MenuLevelButton.hotPotato == gameObject) {
				MenuOvermapManager.Instance.ButtonPressedWithLevelID(levelIdentifier);
			} else {
				MenuLevelButton.hotPotato = gameObject;
			}
		}
		
		private void SetupForData() {
			LoadLevelData();
			mapMarker.SetupForData(this);
			
			if (!IsUnlocked()) {
				_actualButton.interactable = false;
				ButtonUtility.TurnOffNavForButton(_actualButton);
			} else {
				SetupNavigation();
			}
		}

		public void SetupNavigation() {
			Navigation nav = _actualButton.navigation;
			nav.mode = Navigation.Mode.Explicit;

			// A link is set when either button may move to the other, so a move from a completed
			// level to its unlocked neighbour also works in reverse.
			nav.selectOnUp = up != null && (CanNavigateTo(up) || up.CanNavigateTo(this)) ? up.Button : null;
			nav.selectOnDown = down != null && (CanNavigateTo(down) || down.CanNavigateTo(this)) ? down.Button : null;
			nav.selectOnLeft = left != null && (CanNavigateTo(left) || left.CanNavigateTo(this)) ? left.Button : null;
			nav.selectOnRight = right != null && (CanNavigateTo(right) || right.CanNavigateTo(this)) ? right.Button : null;
			
			_actualButton.navigation = nav;
		}
		
		public bool CanNavigateTo(MenuLevelButton mlb) {
			// Leaving requires this node to be completed (pod specials skip that check), a gate or
			// pod special must itself be unlocked, and the target must be unlocked and be one of
			// the four neighbours.
			return mlb != null &&
				(isPodSpecial || IsCompleted()) &&
				((!isGate && !isPodSpecial) || IsUnlocked()) &&
				mlb.IsUnlocked() &&
				(up == mlb || down == mlb || left == mlb || right == mlb);
		}
		
		public bool IsUnlocked() {
			LoadLevelData();

			// A gate needs only the unlock flag of the level it guards; a level also needs at
			// least requiredTrophies gold trophies in the current save.
			return
				(isGate && SaveData.didUnlockLevel) ||
				(!isGate && SaveData.didUnlockLevel && MenuPersistentData.Instance.CurrentSaveGoldTrophyCount() >= Level.requiredTrophies)
			;
		}
		
		public bool IsCompleted() {
			LoadLevelData();

			// A gate counts as completed once the gold trophy count reaches the guarded level's
			// requirement.
			return
				(isGate && MenuPersistentData.Instance.CurrentSaveGoldTrophyCount() >= Level.requiredTrophies) ||
				(!isGate && SaveData.didCompleteLevel)
			;
		}
		
		private void LoadLevelData() {
			// Cached after the first load, so later calls, including the one from OnSelect, reuse
			// it.
			if (SaveData != null) {
				return;
			}

			LevelID levelId;

			if (isGate) {
				levelId = gateIsFor;
			} else {
				levelId = levelIdentifier;
			}
			
			SaveData = MenuPersistentData.Instance.LevelSaveDataForLevelID(levelId);
			Level = JoggernautsStoryInfo.LevelLookup[levelId];
		}
		
		public void SetInteractable(bool interactable) {
			_allowPress = interactable;
		}
		
		public void OnSelect(BaseEventData eventData) {
			SetupForData();
			MapCamera.Instance.Moveto(mapMarker);
			
			MenuOvermapManager.Instance.ButtonSelectedWithLevelData(SaveData, this);

			StartCoroutine(CoHotPotato());
		}

		public IEnumerator CoHotPotato() {
			yield return new WaitForSecondsRealtime(0.16666667f);
			MenuLevelButton.hotPotato = this.gameObject;
		}
	}
}
