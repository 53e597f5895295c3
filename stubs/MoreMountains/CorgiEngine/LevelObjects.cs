// Stand-in for small Corgi Engine components (not the real library): Health, CheckPoint, SurfaceModifier, PathMovement.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	public class Health : MonoBehaviour
	{
		/// Kills the character: condition Dead, no forces.
		public virtual void Kill()
		{
			Character character = GetComponent<Character>();
			if (character != null && character.ConditionState != null)
			{
				character.ConditionState.ChangeState(CharacterStates.CharacterConditions.Dead);
			}
			CorgiController controller = GetComponent<CorgiController>();
			if (controller != null)
			{
				controller.SetForce(Vector2.zero);
			}
		}
	}

	public class CheckPoint : MonoBehaviour
	{
		public Character.FacingDirections FacingDirection = Character.FacingDirections.Right;

		public virtual void SpawnPlayer(Character player)
		{
			player.RespawnAt(transform, FacingDirection);
		}
	}

	public class SurfaceModifier : MonoBehaviour
	{
		public float Friction;
	}

	/// A moving platform (the stand-in does not move it).
	public class PathMovement : MonoBehaviour
	{
	}
}
