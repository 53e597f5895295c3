/*
 * Shows its message through the coach overlay once, when the first collider of any kind enters.
 */
using UnityEngine;

using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
	[RequireComponent (typeof(BoxCollider2D))]
	public class TriggerCoachOverlaySay : MonoBehaviour
	{
		[TextArea]
		public string message;

		protected bool _triggered;

		private void OnTriggerEnter2D(Collider2D collider)
		{
			if (_triggered)
				return;

			_triggered = true;
			CoachManager.Instance.OverlaySay (message);
		}
	}
}
