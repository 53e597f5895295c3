/*
 * Lines up the WagglerKillWrongColor pieces under this object on a horizontal grid anchored at the
 * head piece. It also applies walkOverride to their facing and to their autorunner speeds.
 */
using UnityEngine;

namespace DalviBex.Joggernauts {

    public class WagglerContaggler : MonoBehaviour {
        public float walkOverride;
        
        public virtual void Start() {
            WagglerKillWrongColor[] waggles = GetComponentsInChildren<WagglerKillWrongColor>();
            // Falls back to the first piece when none is flagged as the head.
            Transform head = waggles[0].transform;
            for (int i = 0; i < waggles.Length; i++) {
                if (waggles[i].isHead) {
                    head = waggles[i].transform;
                    break;
                }
            }

            for (int i = 0; i < waggles.Length; i++) {
                Vector3 pos = waggles[i].transform.position;
                float horseWidth = walkOverride <= 0 ? 2.7f : 2.25f;
                // With walkOverride zero or less, spacing is 2.7 and offsets round down; otherwise
                // spacing is 2.25 and offsets round up. For example, a piece 8 right of the head
                // gives 8 / 2.7, which floors to 2, snapping it to 5.4.
                float backlegOffset = walkOverride <=0 ? Mathf.Floor((pos.x - head.position.x) / horseWidth) : Mathf.Ceil((pos.x - head.position.x) / horseWidth);
                if (waggles[i].transform != head) {
                    pos.x = head.position.x + backlegOffset * horseWidth;
                    waggles[i].transform.position = pos;
                }

                // A positive override mirrors the sprite through a negative x scale.
                if (walkOverride > 0) {
                    waggles[i].GetComponentInChildren<SpriteRenderer>().transform.localScale = new Vector3(-.5f, .5f, .5f);
                }

                // Any nonzero override, negative values included, sets both speeds.
                if (walkOverride != 0) {
                    CharacterAutorunner autorunner = waggles[i].gameObject.GetComponent<CharacterAutorunner>();
                    autorunner.WalkSpeed = walkOverride;
                    autorunner.MovementSpeed = walkOverride;
                }
                
            }
        }
    }
}
