/*
 * Fades a secret area's sprite or Ferr2D terrain mesh toward transparency while a living player is
 * inside this trigger, then restores it. OnTriggerStay2D refills a 10-frame countdown, and Update
 * fades down while the countdown lasts and back up afterwards.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
    public class SecretReveal : MonoBehaviour
    {
        public GameObject secretAreaObj;
        public bool shrinkCollider = true;
        public float revealSpeed = 2f;

        [Range(0f, 1f)]
        public float maxReveal = 0.85f;

        protected SpriteRenderer _spriteRenderer;
        protected Mesh _ferrMesh;
        protected Color[] _meshColors;
        protected float _alpha = 1f;
        protected float _prevAlpha = 1f;
        /// <summary>
        /// Frames of reveal left. Each stay callback refills it, so the area keeps revealing for up
        /// to 10 frames after the last contact.
        /// </summary>
        protected int _revealIfNotZero;

        protected virtual void Start()
        {
            if( !secretAreaObj )
            {
                secretAreaObj = gameObject;
            }

            _spriteRenderer = secretAreaObj.GetComponent<SpriteRenderer>();

            var ferrTerrain = secretAreaObj.GetComponent<Ferr2DT_PathTerrain>();

            if( ferrTerrain )
            {
                _ferrMesh = secretAreaObj.GetComponent<MeshFilter>().sharedMesh;

                // Keeps a copy of the original vertex colors so that only alpha changes later and
                // RGB is preserved.
                _meshColors = new Color[_ferrMesh.vertexCount];

                for( var i = 0; i < _meshColors.Length; i++ )
                {
                    _meshColors[i] = _ferrMesh.colors[i];
                }
            }

            if( shrinkCollider )
            {
                var colli = GetComponent<BoxCollider2D>();

                if( colli )
                {
                    // Shrinks this object's own collider, not the secret area's, by 10% on each
                    // axis.
                    colli.size *= 0.9f;
                }
            }
        }

        protected virtual void OnTriggerStay2D( Collider2D collider )
        {
            var character = collider.GetComponent<JoggernautsCharacter>();

            // must be a player and not dead
            if(    character == null
                || character.CharacterType != MoreMountains.CorgiEngine.Character.CharacterTypes.Player
                || character.ConditionState.CurrentState == MoreMountains.CorgiEngine.CharacterStates.CharacterConditions.Dead )
            {
                return;
            }

            // even though our stupid character controller seems to stop calling this it doesn't happen immediately, hence
            // the mathery
            _revealIfNotZero = 10;
        }

        public virtual void Update()
        {
            if( _revealIfNotZero > 0 )
            {
                _revealIfNotZero--;
                _alpha -= revealSpeed * Time.deltaTime;

                // maxReveal sets the lowest alpha. For example, 0.85 floors alpha at 0.15, which
                // at revealSpeed 2 is reached in 0.425 seconds from opaque.
                if( _alpha < 1f - maxReveal )
                {
                    _alpha = 1f - maxReveal;
                }
            }
            else
            {
                _alpha += revealSpeed * Time.deltaTime;

                if( _alpha > 1f )
                {
                    _alpha = 1f;
                }
            }

            // Colors are written only when alpha changed, so a resting area does not re-upload its
            // mesh colors every frame.
            if( _prevAlpha != _alpha )
            {
                // A SpriteRenderer takes priority; the mesh is used only when there is no sprite.
                if( _spriteRenderer )
                {
                    var color = _spriteRenderer.color;
                    color.a = _alpha;
                    _spriteRenderer.color = color;
                }
                else if( _ferrMesh )
                {
                    for( var i = 0; i < _meshColors.Length; i++ )
                    {
                        _meshColors[i].a = _alpha;
                    }

                    _ferrMesh.colors = _meshColors;
                }
            }

            _prevAlpha = _alpha;
        }
    }
}
