/*
 * One-shot lever, drawn in the colour chosen by its ColorCoded component, that any player or only
 * the matching one can flip once, calling OnLever on every connected Leverable. Start picks the
 * visible coloured child and its On and Off lights, shows On if any target is active, and can turn
 * the lever into an upside-down hovering drone.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;

namespace DalviBex.Joggernauts
{
	public class Lever : MonoBehaviour
	{
		public List<Leverable> connectedTo;
		public bool isDrone;

		[Header("FMOD")]
		[FMODUnity.EventRef]
		public string leverEvent;

		protected ColorCoded _colorCoded;
		protected GameObject _activeLeverObject;
		protected GameObject _leverLightOn;
		protected GameObject _leverLightOff;
		protected bool _hasBeenFlipped;
		protected JoggernautsPlayableCharacter _collidingPlayer;

		public virtual void Start()
		{
			_colorCoded = GetComponent<ColorCoded>();
			_activeLeverObject = _colorCoded.colorCodedChildren[_colorCoded.PNumInternal];
			_leverLightOn = _activeLeverObject.transform.Find("On").gameObject;
			_leverLightOff = _activeLeverObject.transform.Find("Off").gameObject;

			InitLeverLight();

			if (isDrone)
			{
				InitDrone();
			}
		}

		protected virtual void InitLeverLight()
		{
			bool materialLightState = false;
			for (int i = 0; i < connectedTo.Count; i++)
			{
				// The light starts on if at least one target is active; an empty list leaves it
				// off.
				materialLightState = materialLightState || connectedTo[i].activated;
			}

			_leverLightOn.SetActive(materialLightState);
			_leverLightOff.SetActive(!materialLightState);
		}

		protected virtual void InitDrone()
		{
			foreach (GameObject child in _colorCoded.colorCodedChildren)
			{
				Vector3 scale = child.transform.localScale;
				// A negative y scale flips each coloured child upside down whatever the sign of
				// its current scale.
				scale.y = -1f * Mathf.Abs(scale.y);
				child.transform.localScale = scale;
			}

			transform.Find("Drone").gameObject.SetActive(true);
			GetComponent<PropellerHover>().hover = true;
		}

		public virtual void OnTriggerEnter2D(Collider2D collider)
		{
			if (_hasBeenFlipped)
				return;

			JoggernautsCharacter player = collider.GetComponent<JoggernautsCharacter>();
			if (player == null ||
				player.CharacterType != Character.CharacterTypes.Player ||
				player.ConditionState.CurrentState == CharacterStates.CharacterConditions.Dead)
				return;

			RainbowShield shield = player.GetComponent<RainbowShield>();

			// pnum 0 accepts any player; UseShield is only reached, and a shield only spent, when
			// the colours do not match.
			if (_colorCoded.pnum == 0 ||
				player.pnum == _colorCoded.pnum ||
				(shield != null && shield.UseShield()))
			{
				_collidingPlayer = (JoggernautsPlayableCharacter)player;
				FlipLever();
			}
		}

		protected virtual void FlipLever()
		{
			_activeLeverObject.GetComponentInChildren<Animator>().Play("Lever");

			// Toggles from the light's current state, so the first flip inverts whatever
			// InitLeverLight chose.
			bool materialLightState = _leverLightOn.activeInHierarchy;
			materialLightState = !materialLightState;
			_leverLightOn.SetActive(materialLightState);
			_leverLightOff.SetActive(!materialLightState);

			for (int i = 0; i < connectedTo.Count; i++) {
				connectedTo[i].OnLever(this);
			}

			// The lever sound plays only when no guest clip is played.
			if (!GuestAudio.PlayGuest(transform, _collidingPlayer, GuestAudioType.Lever))
			{
				if (!string.IsNullOrEmpty(leverEvent))
				{
					FMODUnity.RuntimeManager.PlayOneShot(leverEvent, transform.position);
				}
			}

			_hasBeenFlipped = true;			
		}
	}
}
