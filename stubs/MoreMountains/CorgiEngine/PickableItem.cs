// Stand-in for the Corgi Engine's PickableItem (not the real library): a Player entering its trigger picks it up.
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	public struct PickableItemEvent
	{
		public PickableItem PickedItem;

		public PickableItemEvent(PickableItem pickedItem)
		{
			PickedItem = pickedItem;
		}
	}

	public class PickableItem : MonoBehaviour
	{
		protected Collider2D _collider;
		protected bool _pickable = true;

		/// A Player's collider entering the trigger: checks, effects, the event, then Pick.
		public virtual void OnTriggerEnter2D(Collider2D collider)
		{
			_collider = collider;
			if (!CheckIfPickable())
			{
				return;
			}
			Effects();
			MMEventManager.TriggerEvent(new PickableItemEvent(this));
			Pick();
		}

		protected virtual bool CheckIfPickable()
		{
			Character character = _collider.GetComponent<Character>();
			return _pickable && character != null && character.CharacterType == Character.CharacterTypes.Player;
		}

		protected virtual void Effects()
		{
		}

		protected virtual void Pick()
		{
		}
	}
}
