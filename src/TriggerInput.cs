using UnityEngine;
using Rewired;

namespace DalviBex.Joggernauts
{
	public class TriggerInput : MonoBehaviour
	{
		public string action;

		protected ColorCoded _colorCoded;
		protected JoggernautsPlayableCharacter _targetedChar;
		protected bool _buttonValue;
		protected bool _wasTriggered;

		protected void Awake()
		{
			action = "Replay" + action; // Prefix the action name

			ReInput.InputSourceUpdateEvent += OnInputSourceUpdate; // subscribe to this event
		}

		protected void Start()
		{
			_colorCoded = GetComponent<ColorCoded>();
		}

		protected void OnDestroy()
		{
			ReInput.InputSourceUpdateEvent -= OnInputSourceUpdate;
		}

		private void OnInputSourceUpdate()
		{
			// Skip if we don't have a player target for this replay
			if (_targetedChar == null || _targetedChar.PlayerInput == null)
			{
				return;
			}

			CustomController targetJoggernautsReplayer = _targetedChar.PlayerInput.Replay.controllers.CustomControllers[0];

			// set the replay's existing action value to the new value
			targetJoggernautsReplayer.SetButtonValue(action, _buttonValue);

			if (_buttonValue)
			{
				_buttonValue = false;
			}
			else
			{
				_targetedChar = null; // now target no one
			}
		}


		private void OnTriggerEnter2D(Collider2D collider)
		{
			JoggernautsPlayableCharacter player = collider.gameObject.GetComponent<JoggernautsPlayableCharacter>();
			if (player == null || !player.IsPlayer || _wasTriggered)
				return;

			if (action == "ReplaySwitch")
			{
				_targetedChar = player.LevelManager.playerChars[_colorCoded.pnum];
			}
			else
			{
				if (player.pnum != _colorCoded.pnum)
					return;

				_targetedChar = player;
			}

			_buttonValue = true;
			_wasTriggered = true;
		}
	}
}
