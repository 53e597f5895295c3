/*
 * Makes a pickup shrink and glide toward the collider that touched it instead of vanishing at
 * once. Pick clears the pickable flag and seeds a speed, then Update runs one absorb step per
 * frame while a collider is saved and the object is active, and calls FinishAbsorb once the done
 * test holds. Subclasses override the step hooks.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
    public class AbsorbEffectPickup : JogPickup
    {
        protected float _lerpSpeed;

        protected override void Pick() {
            _pickable = false;
            StartAbsorb();
        }

        protected virtual void Update() {
            if (!_pickable && _savedCollider && this.gameObject.activeInHierarchy) {
                UpdateAbsorb();

                if (IsAbsorbDone()) {
                    FinishAbsorb();
                }
            }
        }

        protected virtual void StartAbsorb() {
            transform.localScale = new Vector3(1.33f, 1.33f, 1f);
            // Integer overload, so the starting speed is 4, 5, 6 or 7.
            _lerpSpeed = Random.Range(4, 8);
        }

        protected virtual void UpdateAbsorb() {
            // The speed grows by 0.1 each frame, so the pull speeds up over time.
            _lerpSpeed += 0.1f;
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, _lerpSpeed * 0.66f * Time.deltaTime);
            // A BoxCollider2D touch aims at an offset of (1.25, -0.25) from the collider instead
            // of its centre.
            transform.position = Vector3.Lerp(transform.position, _savedCollider.transform.position + (_isPlayerBodyCollider ? new Vector3(1.25f, -0.25f, 0f) : Vector3.zero), _lerpSpeed * Time.deltaTime);
        }

        protected virtual void FinishAbsorb() {
            this.gameObject.SetActive(false);
        }

        protected virtual bool IsAbsorbDone() {
            // The distance is measured to the collider's centre, without the body offset used
            // above.
            return transform.localScale.x < 0.25 || Vector3.Distance(transform.position, _savedCollider.transform.position) < 0.05;
        }
    }
}
