/*
 * Base for lever targets: holds an on flag, true by default, and ignores lever flips.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
    public class Leverable : MonoBehaviour
    {
		public bool activated = true;

        public virtual void OnLever(Lever lever)
        {
        }
    }
}
