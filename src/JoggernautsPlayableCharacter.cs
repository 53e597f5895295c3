using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
    /// <summary>
    /// Character PLAYERTYPE
    /// The basic playable character class.
    /// </summary>
    [AddComponentMenu("Joggernauts/PlayableCharacter")]
    public class JoggernautsPlayableCharacter : JoggernautsCharacter
    {
        //======================================================
        // Inspector Interface Properties
        //======================================================

        /// the ID of this character (if left zero, will be automatically assigned route position)
        [Space(20)]
        public CharacterID joggernautsCharacterID;

        public GameObject Pindicator;

        // The 3D offset for the back-pack ability
        public Vector3 backpackAnchor;

        //======================================================
        // Private Properties
        //======================================================

        protected CharacterAbilitySwitch _switchAbility;
        protected Pindicator _pindicator;

        //======================================================
        // Public Properties
        //======================================================

        public JoggernautsLevelManager LevelManager { get; set; }
        public JoggernautsTeam Team { get; set; }

        [HideInInspector] public uint order;

        public bool IsLockedPickup { get; set; }

        public bool IsTester { get; set; }              // Am I a tester character?
        public bool TesterAlive { get; set; }           // When am I a tester, am I alive?
        public int TesterAttempt { get; set; }          // When am I a tester, what attempt am I reflecting?

        protected bool _invincible;
        protected float _invincibleElapsed;
        public bool Invincible          // Am I invincible?
        {
            get
            {
                return _invincible;
            }
            set
            {
                // If my invincibility has changed, restart the invincibility
                if (value != _invincible)
                {
                    _invincible = value;
                    _invincibleElapsed = 0;
                }
            }
        }

        public PlayerInput PlayerInput { get; set; }
        public PlayerRumble PlayerRumble { get; set; }

        protected float _invincibleDuration = 2f;

        //======================================================
        // Initialization
        //======================================================

        #region Initialization

        /// <summary>
        /// Connect myself to my game manager
        /// </summary>
        protected override void Initialization()
        {
            base.Initialization();

            // Connect to my ability system
            _switchAbility = GetComponent<CharacterAbilitySwitch>();
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        protected virtual void Start()
        {
            // Turn off myself if I'm a tester
            if (IsTester)
            {
                gameObject.SetActive(false);
            }
            else if (IsPlayer && JoggernautsGameManager.JogInstance.InALevel)
            {
                if (Pindicator)
                {
                    _pindicator = Instantiate(Pindicator, LevelManager.transform).GetComponent<Pindicator>();
                    _pindicator.SetPlayerCharacter(this);
                    Pindicate(PindicatorType.Join);
                }

                CheckForEquippedBackpack();
            }
        }

        protected virtual void CheckForEquippedBackpack()
        {
            switch (JoggernautsGameManager.JogInstance.EquippedBackpacks[pnum - 1])
            {
                case SlotAbilityType.Jetpack:
                    SlotPickup(GetComponent<JankyJetpack>());
                    break;
                case SlotAbilityType.Magnet:
                    SlotPickup(GetComponent<MagnetAbility>());
                    break;
                case SlotAbilityType.Shield:
                    SlotPickup(GetComponent<RainbowShield>());
                    break;
            }
        }

        public override void SetPlayerID(string newPlayerID)
        {
            PlayerID = newPlayerID;
            ConnectToRewiredAndRumble();
        }
        #endregion

        #region RewiredSetup
        /// <summary>
        /// Connects my input object
        /// </summary>
        protected virtual void ConnectToRewiredAndRumble()
        {
            // Find the player the character is assigned to
            Rewired.Player player = Rewired.ReInput.players.GetPlayer(PlayerID);
            Debug.Log($"Assign Playable pnum=={pnum} rewired=={PlayerID}");

            // create a PlayerInput with the player 
            //(only create a new object the first time. this way the character can switch controllers and still be wired up correctly)
            PlayerInput previousInput = this.PlayerInput;
            PlayerInput = new PlayerInput(this, player);

            // find the appropriate PlayerRumble object (always a different object for each controller)
            PlayerRumble = PlayerRumble.GetPlayerRumble(this, player);

            // if we had a previous input reading, proceed with that
            if (previousInput != null)
            {
                PlayerInput.AcceptInput = previousInput.AcceptInput;
            }
        }

        #endregion

        public virtual bool IsOnlyPlayerAlive()
        {
            return LevelManager.CurrentSpawnedAndAliveCount == 1;
        }

        protected override void InitializeAnimatorParameters()
        {
            base.InitializeAnimatorParameters();
            if (_animator == null) { return; }
            MMAnimator.AddAnimatorParamaterIfExists(_animator, "Invincible", AnimatorControllerParameterType.Bool, _animatorParameters);
        }

        protected override void UpdateAnimators()
        {
            base.UpdateAnimators();
            if (!UseDefaultMecanim || _animator == null) { return; }
            MMAnimator.UpdateAnimatorBool(_animator, "Invincible", Invincible, _animatorParameters);
        }
        #region Frame

        /// <summary>
        /// Per-frame Update
        /// </summary>
        protected override void EveryFrame()
        {
            base.EveryFrame();

            if (PlayerRumble != null)
            {
                // update the rumble, even when dead/frying
                PlayerRumble.Update();
            }

            // handle temporary invincibility
            if (Invincible)
            {
                _invincibleElapsed += Time.deltaTime;
                if (_invincibleElapsed > _invincibleDuration)
                {
                    Invincible = false;
                }
            }
        }

        #endregion

        /// <summary>
        /// Handle respawning.
        /// Target transform tells you where to spawn.
        /// If you override this, you must call base.RespawnAt() first before doing anything
        /// </summary>
        /// <param name="spawnPoint"></param>
        /// <param name="facingDirection"></param>
        public override void RespawnAt(Transform spawnPoint, FacingDirections facingDirection)
        {
            base.RespawnAt(spawnPoint, facingDirection);
            if (order != 0)
            {
                _controller.AddHorizontalForce(LevelManager.pq[0].Controller.Speed.x);
            }

            // Levitate effect from start
            CharacterAbilitySwitch aSwitch = GetComponent<CharacterAbilitySwitch>();
            if (aSwitch != null)
            {
                transform.Translate(0, 18f, 0, Space.World);
                aSwitch.SwitchEffect(true, true, true);
                transform.Translate(0, -18f, 0, Space.World);
            }
            Pindicate(PindicatorType.Join);

            if (!IsTester)
            {
                JogDebug.Log($"o={order} pnum={pnum} Spawned");
            }
        }

        public virtual void Kill()
        {
            if (IsLockedPickup)
            {
                gameObject.SetActive(false);
                return;
            }
            LevelManager.KillPlayer(this);
        }

        /// <summary>
        /// Swaps your place in the queue with P1 (front guy)
        /// </summary>
        /// <returns></returns>
        public virtual bool SwitchToFront()
        {
            if (order == 0)         // If you're already in front, you're done
                return false;

            // temporarily cache your data
            Vector3 temp = transform.position;
            uint o = order;

            var frontGuy = LevelManager.pq[0];

            // compute offset so ppl who aren't on the ground will actually swap
            float offset = frontGuy.Controller.ColliderRelativeBottom - Controller.ColliderRelativeBottom;

            // Special fx
            frontGuy._switchAbility.SwitchEffect(true, false, true);
            frontGuy.Pindicate(PindicatorType.Back, 0f);
            Pindicate(PindicatorType.Swap, 0f);

            // Swap queue positions
            transform.position = frontGuy.transform.position;
            transform.Translate(0, -offset, 0);
            order = frontGuy.order;

            frontGuy.transform.position = temp;
            frontGuy.transform.Translate(0, offset, 0);
            frontGuy.order = o;

            float vertSpeed = ((Mathf.Max(0, Controller.Speed.y) + Mathf.Max(0, frontGuy.Controller.Speed.y)) / 2);
            if (!Controller.State.IsGrounded)
            {
                Controller.SetVerticalForce(vertSpeed);
            }
            if (!frontGuy.Controller.State.IsGrounded)
            {
                frontGuy.Controller.SetVerticalForce(vertSpeed);
            }
                
            // Swap order in Joggernaut lists
            LevelManager.pq[order] = this;
            LevelManager.pq[frontGuy.order] = frontGuy;

            return true;
        }

        public virtual void Pindicate(PindicatorType type, float delay = 2f, float speed = 5f)
        {
            if (!_pindicator)
            {
                return;
            }

            JoggernautsCharacter tail = null;
            if (type == PindicatorType.Back)
            {
                tail = this;
            }

            _pindicator.Show(type, delay, speed, tail);
        }

        #region Slot Abilities
        protected SlotAbility _slotAbility;
        public virtual void SlotPickup(SlotAbility ability)
        {
            SlotDrop();
            _slotAbility = ability;
            if (_slotAbility)
            {
                _slotAbility.Pickup(backpackAnchor);
            }
        }

        public virtual void SlotDrop()
        {
            if (_slotAbility)
            {
                _slotAbility.Drop();
                _slotAbility = null;
            }
        }
        #endregion

        public override void PlayDeathSfx()
        {
            base.PlayDeathSfx();
            if (PlayerRumble != null)
            {
                PlayerRumble.Play(deathRumble);
            }
        }

        public virtual void HatTech(int hatSituation)
        {
            _animator.SetInteger("Hat", hatSituation);
        }

        public virtual GuestAudio GetGuestAudio()
        {
            return GetComponent<GuestAudio>();
        }
    }
}
