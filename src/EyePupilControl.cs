/*
 * Moves a pupil sprite toward the first entry of the level manager's pq each frame, clamped to a
 * box derived from this object's circle collider, stretched by ovoid and shrunk by the pupil's
 * extents. Start caches the pupil renderer, circle and level manager that Update reads.
 */
using UnityEngine;

namespace DalviBex.Joggernauts
{
	[RequireComponent(typeof(CircleCollider2D))]
	public class EyePupilControl : MonoBehaviour {
		public GameObject pupil;

		public Vector2 ovoid = new Vector2( 1, 1 );
		protected SpriteRenderer _spriteRenderer;
		protected CircleCollider2D _circle;
		protected Vector3 _mins;
		protected Vector3 _maxes;
		protected JoggernautsLevelManager _levelManager;

		protected virtual void Start ()
		{
			_spriteRenderer = pupil.GetComponent<SpriteRenderer> ();
			_circle = GetComponent<CircleCollider2D> ();
			_levelManager = JoggernautsLevelManager.GetInstanceInSameSceneAs (gameObject);
		}

		public void Update () {
			var target = _levelManager.pq [0];
			if (target != null) {
				// Skips all work while no camera renders the pupil sprite.
				if (_spriteRenderer.isVisible) {
					// Box edge is offset minus radius times ovoid, plus the pupil's extents,
					// scaled by lossyScale; e.g. offset 0, radius 1, ovoid 1, extents 0.2 and
					// scale 1 give a minimum 0.8 left of the eye.
					_mins = new Vector3 (transform.position.x + ( _circle.offset.x - _circle.radius * ovoid.x + _spriteRenderer.bounds.extents.x ) * transform.lossyScale.x, transform.position.y + ( _circle.offset.y - _circle.radius * ovoid.y + _spriteRenderer.bounds.extents.y ) * transform.lossyScale.y, transform.position.z);
					_maxes = new Vector3 (transform.position.x + ( _circle.offset.x + _circle.radius * ovoid.x - _spriteRenderer.bounds.extents.x ) * transform.lossyScale.x, transform.position.y + ( _circle.offset.y + _circle.radius * ovoid.y - _spriteRenderer.bounds.extents.y ) * transform.lossyScale.y, transform.position.z);
					
					var playerPos = target.transform.position;
					var goto_pos = new Vector3 (Mathf.Clamp(playerPos.x, _mins.x, _maxes.x), Mathf.Clamp(playerPos.y, _mins.y, _maxes.y), transform.position.z);

					// A factor of 2 × deltaTime moves the pupil a fraction of the remaining
					// distance each frame, easing rather than snapping.
					pupil.transform.position = Vector3.Lerp (pupil.transform.position, goto_pos, 2f * Time.deltaTime);
				}
			}
		}
	}
}
