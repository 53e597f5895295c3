/*
 * Checkpoint that a player buys with orbs on contact: the first paid touch saves it with the level
 * manager, lights the pole and lowers the droid to a resting height, while a failed purchase
 * blinks a warning. Awake scales the price by the checkpoints modifier, Start records the hover
 * origin, and Activate waits for Start if it is called earlier. Update runs the warning blink, the
 * decaying spin and the hover or settle motion, each from its own fields.
 */
using UnityEngine;

using MoreMountains.CorgiEngine;

namespace DalviBex.Joggernauts
{
	public class CheckPointDroid : MonoBehaviour
    {
		public bool activated = false;

		public Transform spawnPoint;
		public Transform spinner;
		public Transform topPole;
		public GameObject poleLight;
		public GameObject dish;
		public GameObject dishOpen;
		public GameObject propSpinning;
        public Transform stake;

        public int cost = 25;
		public GameObject insufficientOrbs;

		[Header ("Rumble")]
		public string activateRumble = "activate-checkpoint";
		public string insufficientOrbsRumble = "insufficient-orbs";

		[Header("FMOD")]
		[FMODUnity.EventRef]
		public string spinEvent;
		[FMODUnity.EventRef]
		public string activationEvent;
		[FMODUnity.EventRef]
		public string insufficientOrbsEvent;

		protected Vector3 _startPos;
		protected Vector3 _hoverOffset;
		/// <summary>
		/// Resting vertical offset once activated, one unit below the start position; Update eases
		/// toward it and Activate snaps to it.
		/// </summary>
		protected float _hoverRest = -1f;
		/// <summary>
		/// Spin speed in degrees per second; each touch adds 2160 and Update shrinks it by 4% per
		/// frame, so one touch stops turning after roughly 190 frames.
		/// </summary>
		protected float _spinVelocity;
		protected Vector3 _poleVel;
		protected Vector3 _stakeVel;
		protected bool _hasStarted;
		/// <summary>
		/// Set when Activate runs before Start, because _startPos is not known yet; Start then
		/// replays the activation.
		/// </summary>
		protected bool _wantsActivation;
		/// <summary>
		/// Countdown until the next warning toggle; -1 means no blinking.
		/// </summary>
		protected float _blinkInsufficentAtZero = -1f;
		protected float _blinkRate = 0.2f;
		protected int _blinkCount = 10;

        protected virtual void Awake ()
        {
            switch(MenuPersistentData.Instance.CurrentModifiersData().GetCurrentValues().checkpoints)
            {
                case JoggernautsModifierCheckpoints.Half:
                    // Integer division: the default 25 becomes 12, and Double gives 50.
                    cost = cost / 2;
                    UpdatePrice();
                    break;
                case JoggernautsModifierCheckpoints.Double:
                    cost = cost * 2;
                    UpdatePrice();
                    break;
            }
        }

        protected virtual void Start ()
		{
			_hasStarted = true;
			_startPos = transform.position;

			if (_wantsActivation)
				Activate ();
		}

		protected virtual void OnTriggerEnter2D (Collider2D collider)
		{
			JoggernautsPlayableCharacter character = collider.GetComponent<JoggernautsPlayableCharacter>();
			if (character == null || character.CharacterType != Character.CharacterTypes.Player)
				return;

			// An already paid checkpoint only spins again, and no orbs are taken.
			if (activated)
			{
				Spin(character);
				return;
			}

			// SpendOrbs both checks and takes the cost; only a true result buys the checkpoint.
			if (character.LevelManager.SpendOrbs (cost))
            {
				Spin (character);
				character.LevelManager.SaveCheckpoint (this);
                Activate();

				if (!string.IsNullOrEmpty (activationEvent))
				{
					FMODUnity.RuntimeManager.PlayOneShot(activationEvent, transform.position);
				}

				character.PlayerRumble.Play (activateRumble);
			}
			else
			{
				insufficientOrbs.SetActive (true);
				// Shows the warning now and schedules ten toggles every 0.2 s, about two seconds;
				// an even number of toggles leaves it shown at the end.
				_blinkInsufficentAtZero = _blinkRate;
				_blinkCount = 10;

				if (!string.IsNullOrEmpty (insufficientOrbsEvent))
				{
					FMODUnity.RuntimeManager.PlayOneShot (insufficientOrbsEvent, transform.position);
				}

				character.PlayerRumble.Play (insufficientOrbsRumble);
			}
		}

		protected virtual void Spin (JoggernautsCharacter player)
		{
			if (!string.IsNullOrEmpty (spinEvent))
			{
				FMODUnity.RuntimeManager.PlayOneShot (spinEvent, transform.position);
			}

			_spinVelocity += 360 * 6;
		}

		public virtual void Activate()
		{
			if (!_hasStarted)
			{
				_wantsActivation = true;
				return;
			}

			activated = true;
			poleLight.SetActive(true);
			propSpinning.SetActive(false);

			// A zero offset means the droid has not hovered yet, as when Activate is replayed from
			// Start, so the resting pose is applied at once; otherwise Update eases it down.
			if (_hoverOffset.y == 0f)
			{
				spinner.Rotate(0f, 180f, 0f);
				_hoverOffset.y = _hoverRest;
				transform.position = _startPos + _hoverOffset;
                stake.localPosition = Vector3.zero;
				topPole.localPosition = Vector3.zero;
				dishOpen.SetActive(true);
			}
			else
			{
				dish.SetActive(true);
			}
		}

        protected virtual void Update ()
        {
			if (!_hasStarted)
				return;

			if (_blinkInsufficentAtZero > 0f)
			{
				_blinkInsufficentAtZero -= Time.deltaTime;

				if (_blinkInsufficentAtZero < 0f)
				{
					_blinkCount--;
					_blinkInsufficentAtZero = _blinkRate;
					insufficientOrbs.SetActive (!insufficientOrbs.activeSelf);

					if (_blinkCount <= 0)
						_blinkInsufficentAtZero = -1f;
				}
			}

			// Below one degree per second the spinner is left where it is.
			if (_spinVelocity > 1f)
			{
				_spinVelocity *= 0.96f;
				spinner.Rotate (0f, -_spinVelocity * Time.deltaTime, 0f);
			}

			// Unactivated droids bob ±0.5 on a cosine; activated ones lerp to the rest height, and
			// only once there does the top pole settle.
			if (!activated || _hoverOffset.y != _hoverRest)
			{
				if (activated)
				{
					_hoverOffset = Vector3.Lerp(_hoverOffset, new Vector3(0f, _hoverRest, 0f), 4f * Time.deltaTime);
					// Snapping within 0.03 ends the lerp, which never lands exactly, so the
					// equality test above can pass and the pole branch can run.
					if ((_hoverOffset.y - _hoverRest) < 0.03)
						_hoverOffset.y = _hoverRest;
				}
				else
				{
					_hoverOffset = new Vector3 (0f, Mathf.Cos(Time.time * 3f) * 0.5f, 0f);
				}

				transform.position = _startPos + _hoverOffset;
			}
			else
			{
				topPole.localPosition = Vector3.SmoothDamp(topPole.localPosition, Vector3.zero, ref _poleVel, 0.4f);
			}

			if (activated)
			{
				stake.localPosition = Vector3.SmoothDamp(stake.localPosition, Vector3.zero, ref _stakeVel, 0.2f);
			}
		}

        private void UpdatePrice()
        {
            // Only the first TextMesh under the droid is checked, and it is updated only when
            // named Price.
            TextMesh costMesh = transform.GetComponentInChildren<TextMesh>();
            if (costMesh != null)
            {
                if (costMesh.name == "Price")
                {
                    if (costMesh.text != cost.ToString())
                    {
                        costMesh.text = cost.ToString();
                    }
                }
            }
        }
	}
}
