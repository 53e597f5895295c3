/*
 * Sets each listed object active or inactive on every entry by any collider.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class TriggerEnableMany : MonoBehaviour
    {
        public GameObject[] objectsToChange;
        public EnableState SetToState;

        private void OnTriggerEnter2D(Collider2D collider)
        {
            for (int i =0; i< objectsToChange.Length; i++)
            {
                // Null entries are skipped so an emptied slot does not stop the rest.
                if (objectsToChange[i] != null)
                {
                    objectsToChange[i].SetActive(SetToState == EnableState.Enable ? true : false);
                }
            }
        }
    }
}
