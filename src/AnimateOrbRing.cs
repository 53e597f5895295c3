/*
 * Rocks the object about its z axis in a sine wave of wiggleRange degrees either side, with a
 * random phase for each instance.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
	public class AnimateOrbRing : MonoBehaviour
	{
		public float wiggleSpeed = 5f;
		public float wiggleRange = 5f;

		protected float _wiggleOffset;

		protected virtual void Start()
		{
			// Random phase in [0, 1] so that rings are not in step.
			_wiggleOffset = Random.value;
		}

		protected virtual void Update()
		{
			Vector3 angles = transform.localEulerAngles;
			angles.z = Mathf.Sin((_wiggleOffset + Time.time) * wiggleSpeed) * wiggleRange;
			transform.localEulerAngles = angles;
		}
	}
}
