using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts {
	public class MenuControllerButtonInLevel : MenuControllerButton {
		public CanvasGroup canvasGroup;

		public GameObject[] colorLabels;

		public virtual void SetupForConfirmedState(bool isFilled, bool isAdditionalPlayer, int keyboardRwPlayerId = -1) {
			base.SetupForConfirmedState(isFilled, keyboardRwPlayerId);
			
			if (!isFilled) {
				Color additionalPlayerColor = new Color32(102, 102, 102, 255);
				SetOffStateColor(isAdditionalPlayer ? additionalPlayerColor : Color.white);
			}
		}

		protected void SetOffStateColor(Color color) {
			Image[] images = offParent.GetComponentsInChildren<Image>();
			
			for (int n = 0; n < images.Length; n++) {
				images[n].color = color;
			}
			
			Text[] texts = offParent.GetComponentsInChildren<Text>();
			
			for (int n = 0; n < texts.Length; n++) {
				if (texts[n].gameObject.name == "LeftKey" || texts[n].gameObject.name == "RightKey")
					continue;
				
				texts[n].color = color;
			}

			TextMeshProUGUI[] tmpTexts = offParent.GetComponentsInChildren<TextMeshProUGUI>();
			
			for (int n = 0; n < tmpTexts.Length; n++) {
				tmpTexts[n].color = color;
			}
		}

		public virtual void SetupForPlayerJoystick(Sprite indicatorSprite, JoggernautsTeamMember member, JoggernautsTeam team) {
			base.SetupForPlayerJoystick(indicatorSprite, member.joystickType);

			int colorLabelIndex = (int)member.color;
			
			if (member.IsWoL())	// If a LEFT FACING member is playing with a joystick that's paired to a RIGHT FACING member, change the indicator if we're pairing WoL.
				colorLabelIndex = (int)member.GetWoLColor();
			
			// If we're grouping joysticks for the same member, we still indicate
			// currently-selected colors on the vertical colorLabels if 2 are paired.
			// But if you are in single player mode the player indicator may be different.
			if (member.AssignedJoystickCanSinglePlayer() && team.CurrentNumberOfAssignedJoysticks() == 1) {
				colorLabelIndex = (int)CharacterColor.Green;
			}
			
			for (int n = 0; n < colorLabels.Length; n++) {
				colorLabels[n].SetActive(n == colorLabelIndex);
			}
		}
	}
}
