/*
 * Copies the inspector timeScale to Unity's global time scale only when the value changes, so
 * other writers are not overridden each frame.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
	public class TimeDialator : MonoBehaviour
	{
        [Range (0, 10f)]
        public float timeScale = 1f;

        protected float _lastTimeScale = 1f;

        private void Update ()
        {
            if (timeScale != _lastTimeScale)
		    {
			    Time.timeScale = timeScale;
                _lastTimeScale = timeScale;
            }
        }
	}
}
