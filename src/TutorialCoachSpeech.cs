using UnityEngine;
using TMPro;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
	// The in-level coach's speech bubble in tutorial levels; TriggerTutorialCoach says its lines through it.
	public class TutorialCoachSpeech : Singleton<TutorialCoachSpeech>
	{
		public CoachEmotionUnit coachEmotionUnit;
		public GameObject bubble;
		public TextMeshProUGUI speechText;
		/// <summary>
		/// Indexed by PNumInternal like TriggerTutorialCoach's colour names; index 0 is the plain text colour.
		/// </summary>
		public Color[] playerColors;
		public GameObject keysParent;
		public TextMeshProUGUI keysText;
		public GameObject jumpHintSinglePlayer;
		public GameObject jumpHintMultiplayer;

		public virtual void Say(CoachMessage message, uint pnumInternal, bool useColor)
		{
			Stop();
			bubble.SetActive(true);
			speechText.text = message.ToString();
			speechText.color = playerColors[useColor ? pnumInternal : 0];
		}

		// keys is the keyboard switch key, or null for a gamepad player.
		public virtual void SaySwitchHack(CoachMessage message, uint pnumInternal, string keys)
		{
			Say(message, pnumInternal, true);
			ShowKeys(keys);
		}

		public virtual void SayJumpHack(bool isSinglePlayer, JoggernautsTeam team)
		{
			Stop();
			bubble.SetActive(true);
			speechText.text = string.Empty;
			jumpHintSinglePlayer.SetActive(isSinglePlayer);
			jumpHintMultiplayer.SetActive(!isSinglePlayer);

			// Keyboard players see their jump key: the first of their keys, as the switch key is the second.
			string keys = null;
			for (int i = 0; i < team.ActiveMembersCount(); i++)
			{
				JoggernautsTeamMember member = team.MemberAtIndex(i);
				if (member.joystickType == JoystickType.Keyboard)
				{
					string memberKeys = isSinglePlayer ? MenuPersistentData.Instance.CurrentSaveSinglePlayerKeys() : MenuPersistentData.Instance.CurrentSaveKeyPairForPlayer(member.rewiredPlayerId);
					keys = (keys == null ? "" : keys + " ") + memberKeys.Substring(0, 1);
				}
			}
			ShowKeys(keys);
		}

		public virtual void Stop()
		{
			bubble.SetActive(false);
			keysParent.SetActive(false);
			jumpHintSinglePlayer.SetActive(false);
			jumpHintMultiplayer.SetActive(false);
		}

		protected virtual void ShowKeys(string keys)
		{
			keysParent.SetActive(keys != null);
			keysText.text = keys;
		}
	}
}
