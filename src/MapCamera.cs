/*
 * Drives the overmap camera in unscaled time, so it still moves while the game is paused. Moveto
 * sets a target at the marker's x and y but keeps the camera's own z, and LateUpdate eases toward
 * it each frame. A nonzero ScrollBy cancels any pan and moves the camera directly by the stick.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
	// The overmap's camera: pans to the selected level's marker, or scrolls by the player's stick.
	public class MapCamera : Singleton<MapCamera>
	{
		public float panSpeed = 8f;
		public float scrollSpeed = 20f;

		protected Vector3 _target;
		protected bool _panning;

		public virtual void Moveto(MapMarker marker)
		{
			_target = marker.transform.position;
			_target.z = transform.position.z;
			_panning = true;
		}

		public virtual void ScrollBy(Vector3 delta)
		{
			if (delta == Vector3.zero)
			{
				return;
			}

			_panning = false;
			transform.position += delta * scrollSpeed * Time.unscaledDeltaTime;
		}

		protected virtual void LateUpdate()
		{
			if (!_panning)
			{
				return;
			}

			// Each frame covers a fixed fraction of the remaining distance: with panSpeed 8 at 60
			// fps that is 8/60, about 0.13. The clamp keeps a long frame from overshooting.
			transform.position = Vector3.Lerp(transform.position, _target, Mathf.Clamp(panSpeed * Time.unscaledDeltaTime, 0f, 1f));
			// Easing alone only nears the target, so the pan snaps to it and ends once within 0.01
			// units.
			if (Vector3.Distance(transform.position, _target) < 0.01f)
			{
				transform.position = _target;
				_panning = false;
			}
		}
	}
}
