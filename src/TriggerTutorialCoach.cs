/*
 * Runs a one-shot tutorial hint. The first playable character to enter the 2D trigger makes
 * HandleTrigger build a localized message, split it into lines and start the first one via
 * SayLine. Update then moves to the next line when that line's timer runs out or, when freezing,
 * when a button is pressed. After the last line it stops the speech and pans to the goal or start,
 * or lifts the coach pause.
 */
using UnityEngine;
using System;
using MoreMountains.CorgiEngine;
using DalviBex;
using Rewired;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
	public class TriggerTutorialCoach : MonoBehaviour
	{
		[HideInInspector]
		public GameObject                    coach;
		[HideInInspector]
		public TutorialCoachSpeech tutorialSpeech;
		[HideInInspector]
		public string lznKeyMultiplayer;
		[HideInInspector]
		public string lznKeySinglePlayer;
		[HideInInspector]
		public float duration;
		[HideInInspector]
		public bool inUnscaledTime;
		[HideInInspector]
		public bool useColor;
		[HideInInspector]
		public bool freeze;
		[HideInInspector]
		public bool panToGoalAfter;
		[HideInInspector]
		public bool panToStartAfter;
		[HideInInspector]
		public bool jumpHack;
		[HideInInspector]
		public bool switchHack;
		
		protected ColorCoded _colorCoded;
		/// <summary>
		/// An _endTime of -1 means no line is showing; SayLine sets both times, and Update puts
		/// _endTime back to -1 when a line ends.
		/// </summary>
		protected float _startTime, _endTime = -1;
		protected bool _triggered;
		protected JoggernautsLevelManager _lm;
		protected CoachEmotionUnit _ceu;
		protected string[] _lines;
		protected int _line;
		/// <summary>
		/// Indexed by PNumInternal to pick the colour name put in place of {{color}}; index 0 holds
		/// null.
		/// </summary>
		protected string[] _lznColors = new string[] {null, "color_red", "color_blue", "color_green", "color_purple", "color_white", "color_black" };


		void Start()
		{
			_colorCoded = GetComponent<ColorCoded>();
			_lm         = JoggernautsLevelManager.GetInstanceInSameSceneAs(gameObject);
			_ceu        = coach.GetComponent<CoachEmotionUnit>();
		}
		
		void Update()
		{
			if (_endTime > 0)
			{
				float time = inUnscaledTime ? Time.unscaledTime : Time.time;
				bool done = time >= _endTime;
				
				// Button presses count only after a line has been up for more than one second, so
				// a line can't be skipped at once.
				if (freeze && time - _startTime > 1f)
				{
					for (int i = 0; i < ReInput.players.playerCount; i++)
					{
						Player p = ReInput.players.GetPlayer(i);
						if (p.GetButtonDown(RwAction.UISubmit))
							done = true;
					}
				}
				
				if (done)
				{
					_endTime = -1;
					
					// SayLine returns true while lines remain and starts the next one with a fresh
					// timer, so the teardown below runs only after the last line.
					if (SayLine())
						return;
					
					tutorialSpeech.Stop();
					
					_ceu.SetTalking(false);
					_ceu.Express(":)", 0f);
					
					// The pan flags take priority: the freeze pause is lifted here only when
					// neither pan flag is set.
					if (panToGoalAfter)
					{
						TutorialHandler.JogInstance.PanToLevelGoal();
					}
					else if (panToStartAfter)
					{
						TutorialHandler.JogInstance.PanToStart();
					}
					else if (freeze)
					{
						((TutorialWithCoachHandler)TutorialHandler.JogInstance).freezeSnapshotHack.SetActive(false);
						JoggernautsGameManager.JogInstance.SetNonUserPause(PauseType.Coach, false);
					}
				}
			}
		}
		
		void OnTriggerEnter2D(Collider2D collider)
		{
			// The trigger fires only once; later entries by any collider do nothing.
			if (_triggered)
				return;
			
			JoggernautsPlayableCharacter p = collider.GetComponent<JoggernautsPlayableCharacter>();
			if (p == null)
				return;
			
			_triggered = true;
			HandleTrigger();
		}
		
		public void HandleTrigger()
		{
			string bubble = string.Empty;
			
			if (jumpHack)
			{
				bubble = ":(";
			}
			else
			{
				// The single-player key is used only when the team is single-player and that key
				// is non-empty.
				string key = _lm.Team.IsSinglePlayer && !String.IsNullOrEmpty(lznKeySinglePlayer) ? lznKeySinglePlayer : lznKeyMultiplayer;
				bubble = LocalizationAndPlatform.Instance.LocalizedString(key);
				bubble = bubble.Replace("{{color}}", LocalizationAndPlatform.Instance.LocalizedString(_lznColors[_colorCoded.PNumInternal]));
			}
			
			// A blank line separates speech lines, so "A\n\nB" gives two lines, and empty pieces
			// are dropped.
			_lines = bubble.Split(new string[]{"\n\n"}, StringSplitOptions.RemoveEmptyEntries);
			_line = 0;
			
			SayLine();
			
			
			// SayLine has already set _endTime, so Update starts watching for a button press as
			// soon as the pause begins.
			if (freeze)
			{
				((TutorialWithCoachHandler)TutorialHandler.JogInstance).freezeSnapshotHack.SetActive(true);
				JoggernautsGameManager.JogInstance.SetNonUserPause(PauseType.Coach, true);
			}
		}
		
		protected bool SayLine()
		{
			if (_line >= _lines.Length)
				return false;
			
			_startTime = inUnscaledTime ? Time.unscaledTime : Time.time;
			_endTime = _startTime + duration;
			
			if (switchHack)
			{
				string scKeys = null;
				JoggernautsTeamMember jmtm = _lm.Team.MemberWithPnum(_colorCoded.pnum);

				// Only keyboard players get the second character of their saved key string; other
				// players pass null.
				if (jmtm.joystickType == JoystickType.Keyboard)
				{
					if (_lm.Team.IsSinglePlayer)
					{
						scKeys = MenuPersistentData.Instance.CurrentSaveSinglePlayerKeys().Substring(1, 1);
					}
					else
					{
						scKeys = MenuPersistentData.Instance.CurrentSaveKeyPairForPlayer(jmtm.rewiredPlayerId).Substring(1, 1);
					}
				}
				
				tutorialSpeech.SaySwitchHack(_ceu.Express(_lines[_line], 1f), _colorCoded.PNumInternal, scKeys);
			}
			else if (jumpHack)
			{
				tutorialSpeech.SayJumpHack(_lm.Team.IsSinglePlayer, _lm.Team);
			}
			else
			{
				tutorialSpeech.Say(_ceu.Express(_lines[_line], 1f), _colorCoded.PNumInternal, useColor);
			}
			
			_ceu.SetTalking(true);
			_line++;
			return true;
		}
	}
}
