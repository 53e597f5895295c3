/*
 * Keeps menu focus from being lost. It remembers the selected UI object and reselects it whenever
 * the EventSystem selection becomes null. When focus moves, it plays the selection-changed sound
 * and moves a press-sound listener to the new button. When several instances exist, only the last
 * one to run Start does this work.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DalviBex.Joggernauts;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
	public class MenuBackgroundFocusButton : MonoBehaviour
	{
		private GameObject defaultInteractableObject;
		private Button defaultButton;

		private bool isDuplicate;

		private void Start()
		{
			MenuBackgroundFocusButton[] backgroundButtons = FindObjectsOfType<MenuBackgroundFocusButton>();
			for (int i = 0; i < backgroundButtons.Length; i++) {
				// An instance marks itself duplicate if any other instance is not yet marked. For
				// example, with A and then B: A sees an unmarked B and becomes a duplicate, and B
				// then sees only a duplicate A, so B stays active.
				if (backgroundButtons[i] != this && !backgroundButtons[i].isDuplicate) {
					isDuplicate = true;
				}
			}
		}

		private void Update()
		{
			if (isDuplicate) {
				return;
			}
			if (defaultInteractableObject == null)
			{
				GameObject current = EventSystem.current.currentSelectedGameObject;
				if (current != null)
				{
					defaultInteractableObject = current;
					SetupDefaultButton();
				}
			}
			else
			{
				GameObject current = EventSystem.current.currentSelectedGameObject;
				if (current == null)
				{
					// Putting back the remembered object ensures a null selection never persists
					// past a frame.
					EventSystem.current.SetSelectedGameObject(defaultInteractableObject);
				}
				else if (current != defaultInteractableObject)
				{
					MenuPersistentData.MenuSFXPlayButtonSelectionChanged();
					if (defaultButton) {
						// The press-sound listener is removed from the old button before moving
						// on, so it stays only on the current selection.
						defaultButton.onClick.RemoveListener(ButtonPressedCurrentInteractableObject);
					}
					defaultInteractableObject = current;
					SetupDefaultButton();
				}
			}
		}
		private void SetupDefaultButton() {
			defaultButton = defaultInteractableObject.GetComponent<Button>();
			// Only buttons with onClick handlers assigned in the inspector get the press sound;
			// GetPersistentEventCount does not count listeners added from code.
			if (defaultButton && defaultButton.onClick.GetPersistentEventCount() > 0) {
				defaultButton.onClick.AddListener(ButtonPressedCurrentInteractableObject);
			}
		}

		public void ButtonPressedCurrentInteractableObject() {
			MenuPersistentData.MenuSFXPlayButtonSelectionPressed();
		}

		public void ButtonPressedBackgroundFocus()
		{
			EventSystem.current.SetSelectedGameObject(defaultInteractableObject);
		}
	}
}
