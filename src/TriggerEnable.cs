/*
 * Sets the target active or inactive on every entry by any collider, with no once-only guard.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class TriggerEnable : MonoBehaviour
    {
        public GameObject ObjectToChange;
        public EnableState SetToState;

        private void OnTriggerEnter2D(Collider2D collider)
        {
            ObjectToChange.SetActive(SetToState == EnableState.Enable ? true : false);
        }
    }
}
