/*
 * Base for pickups fired by a 2D trigger. On entry it looks for the player character on the
 * collider itself. If the pickup is still pickable and the character is of Player type, it runs
 * the effects, raises a PickableItemEvent, saves the collider and whether it is a BoxCollider2D,
 * and then calls Pick. By default Pick blocks further picks and deactivates the object.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
    public class JogPickup : MoreMountains.CorgiEngine.PickableItem
    {
        protected JoggernautsPlayableCharacter _collidingPlayer;
        protected Collider2D _savedCollider;
        protected bool _isPlayerBodyCollider;

        protected virtual void Awake() {
            _pickable = true;
        }

        public override void OnTriggerEnter2D(Collider2D collider) {
            // _collider is overwritten on every entry, even on entries that do not lead to a pick.
            _collider = collider;
            FindCharacterFromCollider();

            if (CheckIfPickable()) {
                Effects();
                MoreMountains.Tools.MMEventManager.TriggerEvent<MoreMountains.CorgiEngine.PickableItemEvent>(new MoreMountains.CorgiEngine.PickableItemEvent(this));
                _savedCollider = _collider;
                // This is an exact type match, so subclasses of BoxCollider2D give false.
                _isPlayerBodyCollider = _savedCollider.GetType() == typeof(BoxCollider2D);
                Pick();
            }
        }

        protected virtual void FindCharacterFromCollider() {
            _collidingPlayer = _collider.GetComponent<JoggernautsPlayableCharacter>();
        }

        protected override bool CheckIfPickable() {
            if (!_pickable || _collidingPlayer == null || _collidingPlayer.CharacterType != JoggernautsCharacter.CharacterTypes.Player) {
                return false;
            }

            return true;
        }

        protected override void Pick() {
            _pickable = false;
            this.gameObject.SetActive(false);
        }
    }
}
