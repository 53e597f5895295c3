// Stand-in for the Corgi Engine's PickableItem (not the real library): the pick-up hooks and event that the game's pickups fill and raise.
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

		public virtual void OnTriggerEnter2D(Collider2D collider) { }

		protected virtual bool CheckIfPickable() => _pickable;

		protected virtual void Effects()
		{
		}

		protected virtual void Pick()
		{
		}
	}
}
