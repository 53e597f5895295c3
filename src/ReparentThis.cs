/*
 * On wake, moves this object under newParent, or to the scene root when newParent is unset.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
    public class ReparentThis : MonoBehaviour
    {
        public Transform newParent;

        void Awake()
        {
            transform.parent = newParent;
        }
    }
}
