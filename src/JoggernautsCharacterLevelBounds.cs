/*
 * Checks the character's collider against the current level's bounds every frame, and applies the
 * behavior set for each side. Kill calls the playable character's Kill, and only for the Player
 * type, while Constrain moves the character just inside the edge. Start takes the bounds from the
 * character's LevelManager only while the game manager reports being in a level. Otherwise the
 * bounds keep a zero size and Update checks nothing. Dead characters are skipped, so Kill is not
 * called again after death.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

namespace DalviBex.Joggernauts
{
    public class JoggernautsCharacterLevelBounds : CharacterLevelBounds
    {
        /// <summary>
        /// On Start(), we grab our references and misc variables
        /// </summary>
        public override void Start()
        {
            // Start does not call the base class, so all references are gathered here.
            _character = GetComponent<Character>();
            _controller = GetComponent<CorgiController>();
            _boxCollider = GetComponent<BoxCollider2D>();
            if (JoggernautsGameManager.JogInstance.InALevel)
            {
                _bounds = ((JoggernautsPlayableCharacter)_character).LevelManager.LevelBounds;
            }
        }

        /// <summary>
        /// On Update(), we check if our character is outside of the bounds, and apply the selected behavior, if it's the case
        /// </summary>
        public override void Update()
        {
            // Checks are skipped once dead, so a character past the kill line triggers Kill only
            // while alive.
            if (_character.ConditionState.CurrentState == CharacterStates.CharacterConditions.Dead)
            {
                return;
            }

            // A zero-size bounds value means none were loaded, and all checks are skipped.
            if (_bounds.size != Vector3.zero)
            {
                // top
                if (Top != BoundsBehavior.None)
                {
                    if (_controller.ColliderTopPosition.y > _bounds.max.y)
                    {
                        // The target puts the collider's top on the edge. Example: a top at 10 and
                        // a collider height of 2 place the center at y 9. Each side is checked on
                        // its own in the order top, bottom, right, left, so a character past two
                        // edges gets both behaviors applied.
                        ApplyBoundsBehavior(Top, new Vector2(transform.position.x, _bounds.max.y - (_controller.ColliderSize.y / 2)));
                    }
                }
                // bottom
                if (Bottom != BoundsBehavior.None)
                {
                    if (_controller.ColliderBottomPosition.y < _bounds.min.y)
                    {
                        ApplyBoundsBehavior(Bottom, new Vector2(transform.position.x, _bounds.min.y + (_controller.ColliderSize.y / 2)));
                    }
                }
                // right
                if (Right != BoundsBehavior.None)
                {
                    if (_controller.ColliderRightPosition.x > _bounds.max.x)
                    {
                        ApplyBoundsBehavior(Right, new Vector2(_bounds.max.x - (_controller.ColliderSize.x / 2), transform.position.y));
                    }
                }
                // left
                if (Left != BoundsBehavior.None)
                {
                    if (_controller.ColliderLeftPosition.x < _bounds.min.x)
                    {
                        ApplyBoundsBehavior(Left, new Vector2(_bounds.min.x + (_controller.ColliderSize.x / 2), transform.position.y));
                    }
                }
            }
        }

        /// <summary>
        /// Applies the selected bounds behavior
        /// </summary>
        /// <param name="behavior">Behavior to adopt.</param>
        /// <param name="constrainedPosition">Constrained position.</param>
        protected override void ApplyBoundsBehavior(BoundsBehavior behavior, Vector2 constrainedPosition)
        {
            if (_character == null)
            {
                return;
            }

            // if the character is set to kill
            if (behavior == BoundsBehavior.Kill)
            {
                // Characters of any type other than Player are left alone by Kill, and nothing
                // else happens to them.
                if (_character.CharacterType == Character.CharacterTypes.Player)
                {
                    ((JoggernautsPlayableCharacter)_character).Kill();
                }
                return;
            }

            // if the character is set to constrain, we constrain it
            if (behavior == BoundsBehavior.Constrain)
            {
                // Assigning a Vector2 sets z to 0. A behavior that is neither Kill nor Constrain
                // does nothing.
                transform.position = constrainedPosition;
                return;
            }
        }
    }
}
