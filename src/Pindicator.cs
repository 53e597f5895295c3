/*
 * Shows a per-player indicator sprite (join, back, swap, dead, no-swap) that hovers above a
 * character, fades out and then hides itself. SetPlayerCharacter picks a sprite set for the owning
 * character. Show takes one sprite from that set, makes it invisible and activates the object.
 * LateUpdate then waits out the delay, raises alpha to full and fades it while following a target
 * or sitting above the owner. Once fully faded the object deactivates itself, so it takes another
 * Show call to display it again.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
    public class Pindicator : MonoBehaviour
    {
        /// <summary>
        /// Each set holds five sprites. The numbered sets are for player numbers 1 to 4 and the WoL
        /// sets are for those two character IDs; SetPlayerCharacter copies one set into the
        /// underscored fields.
        /// </summary>
        [MoreMountains.Tools.Information("I wanted to use the ColorCoded component and an animator for each color with an animation for each type of indication, but that's a lot of busy work.", MoreMountains.Tools.InformationAttribute.InformationType.Info, false)]
        public Sprite joinSprite1;
        public Sprite backSprite1;
        public Sprite swapSprite1;
        public Sprite deadSprite1;
        public Sprite cannotSwapSprite1;

        public Sprite joinSprite2;
        public Sprite backSprite2;
        public Sprite swapSprite2;
        public Sprite deadSprite2;
        public Sprite cannotSwapSprite2;

        public Sprite joinSprite3;
        public Sprite backSprite3;
        public Sprite swapSprite3;
        public Sprite deadSprite3;
        public Sprite cannotSwapSprite3;

        public Sprite joinSprite4;
        public Sprite backSprite4;
        public Sprite swapSprite4;
        public Sprite deadSprite4;
        public Sprite cannotSwapSprite4;

        public Sprite joinSpriteWoLBoy;
        public Sprite backSpriteWoLBoy;
        public Sprite swapSpriteWoLBoy;
        public Sprite deadSpriteWoLBoy;
        public Sprite cannotSwapSpriteWoLBoy;

        public Sprite joinSpriteWoLGirl;
        public Sprite backSpriteWoLGirl;
        public Sprite swapSpriteWoLGirl;
        public Sprite deadSpriteWoLGirl;
        public Sprite cannotSwapSpriteWoLGirl;

        /// <summary>
        /// The active sprite set, filled by SetPlayerCharacter. It stays null until a set is
        /// chosen.
        /// </summary>
        protected Sprite _joinSprite;
        protected Sprite _backSprite;
        protected Sprite _deadSprite;

        protected Sprite _swapSprite;
        protected Sprite _cannotSwapSprite;

        protected Vector3 _offset = new Vector3(0f, 1.5f, 0f);
        /// <summary>
        /// Counted in frames, not seconds: LateUpdate subtracts one per frame.
        /// </summary>
        protected float _delay;
        /// <summary>
        /// Used both as the fade rate (a quarter of it per second) and as the share of the gap to
        /// the target closed per second.
        /// </summary>
        protected float _speed;
        protected JoggernautsCharacter _target;

        protected JoggernautsCharacter _playerCharacter;
        protected SpriteRenderer _spriteRenderer;

        protected virtual void Awake()
        {
            // The default owner is the nearest JoggernautsCharacter up the hierarchy;
            // SetPlayerCharacter can replace it.
            _playerCharacter = GetComponentInParent<JoggernautsCharacter>();
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        /// <summary>
        /// The character ID is checked before the player number, so a WoL character gets its own
        /// set whatever its pnum. A pnum outside 1 to 4 matches no branch and leaves the previous
        /// sprites in place.
        /// </summary>
        public virtual void SetPlayerCharacter( JoggernautsPlayableCharacter character )
        {
            _playerCharacter = character;

            if( character.joggernautsCharacterID == CharacterID.C_WoLBoy )
            {
                _joinSprite = joinSpriteWoLBoy;
                _backSprite = backSpriteWoLBoy;
                _deadSprite = deadSpriteWoLBoy;
                _swapSprite = swapSpriteWoLBoy;
                _cannotSwapSprite = cannotSwapSpriteWoLBoy;
            }
            else if( character.joggernautsCharacterID == CharacterID.C_WoLGirl )
            {
                _joinSprite = joinSpriteWoLGirl;
                _backSprite = backSpriteWoLGirl;
                _deadSprite = deadSpriteWoLGirl;
                _swapSprite = swapSpriteWoLGirl;
                _cannotSwapSprite = cannotSwapSpriteWoLGirl;
            }
            else if( _playerCharacter.pnum == 1 )
            {
                _joinSprite = joinSprite1;
                _backSprite = backSprite1;
                _deadSprite = deadSprite1;
                _swapSprite = swapSprite1;
                _cannotSwapSprite = cannotSwapSprite1;
            }
            else if( _playerCharacter.pnum == 2 )
            {
                _joinSprite = joinSprite2;
                _backSprite = backSprite2;
                _deadSprite = deadSprite2;
                _swapSprite = swapSprite2;
                _cannotSwapSprite = cannotSwapSprite2;
            }
            else if( _playerCharacter.pnum == 3 )
            {
                _joinSprite = joinSprite3;
                _backSprite = backSprite3;
                _deadSprite = deadSprite3;
                _swapSprite = swapSprite3;
                _cannotSwapSprite = cannotSwapSprite3;
            }
            else if( _playerCharacter.pnum == 4 )
            {
                _joinSprite = joinSprite4;
                _backSprite = backSprite4;
                _deadSprite = deadSprite4;
                _swapSprite = swapSprite4;
                _cannotSwapSprite = cannotSwapSprite4;
            }
        }
		
		private void LateUpdate ()
		{
            var alpha = _spriteRenderer.color.a;

            // Show leaves alpha at 0, so the fade block below is skipped until this countdown
            // reaches zero and alpha is set to 1. For example, a delay of 3 makes the indicator
            // appear on the third LateUpdate after Show.
            if( _delay >= 0 )
            {
                _delay--;

                if( _delay <= 0 )
                {
                    alpha = 1f;
                }
            }

            if( alpha > 0 )
            {
                // With a speed of 2, alpha drops by 0.5 per second, so a full indicator fades out
                // in 2 seconds.
                alpha -= (_speed * 0.25f) * Time.deltaTime;

                if( alpha <= 0 )
                {
                    alpha = 0f;
                    // The code below still runs this frame: it writes alpha 0 and, since the
                    // target is now null, places the object above the owner.
                    _speed = 0;

                    _target = null;
                    gameObject.SetActive( false );
                }

                var color = _spriteRenderer.color;
                color.a = alpha;
                _spriteRenderer.color = color;

                if( _target )
                {
                    // Moves toward the target's head by speed times deltaTime of the remaining
                    // gap. It also adds the target's horizontal controller speed so it keeps pace
                    // with a running character; vertical motion comes only from the easing.
                    var pos = _target.transform.position + _offset;
                    var diff = pos - transform.position;
                    var posOut = transform.position;
                    posOut += diff * _speed * Time.deltaTime;

                    posOut.x += _target.Controller.Speed.x * Time.deltaTime;

                    transform.position = posOut;
                }
                else
                {
                    transform.position = PosFromPlayer();
                }
            }
		}

        /// <summary>
        /// Any other type falls back to the join sprite.
        /// </summary>
        protected virtual Sprite GetSprite( PindicatorType type )
        {
            switch( type )
            {
                case PindicatorType.Join:
                    return _joinSprite;

                case PindicatorType.Back:
                    return _backSprite;

                case PindicatorType.Swap:
                    return _swapSprite;

                case PindicatorType.Dead:
                    return _deadSprite;

                case PindicatorType.NoSwap:
                    return _cannotSwapSprite;
            }

            return _joinSprite;
        }

        protected virtual Vector3 PosFromPlayer()
        {
            var pos = _playerCharacter.transform.position;
            return pos + _offset;
        }

        /// <summary>
        /// Starts invisible at the owner's position, not the target's, and depends on Awake having
        /// cached the SpriteRenderer.
        /// </summary>
        public virtual void Show( PindicatorType type, float delay, float speed, JoggernautsCharacter target )
        {
            _spriteRenderer.sprite = GetSprite( type );

            var color = _spriteRenderer.color;
            color.a = 0f;
            _spriteRenderer.color = color;

            _delay = delay;
            _speed = speed;

            _target = target;
            transform.position = PosFromPlayer();

            gameObject.SetActive( true );
        }
    }
}
