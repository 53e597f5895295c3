/*
 * Recolors the first child Text of a UI element to selectedColor while the event system has it
 * selected, and puts the remembered color back on deselect or when the component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace DalviBex.Joggernauts
{
	public class ChangeTextColorOnSelect : MonoBehaviour, ISelectHandler, IDeselectHandler
	{
		public Color selectedColor;

		protected Color _prevColor; 

		void Awake ()
		{
			_prevColor = gameObject.GetComponentInChildren<Text>().color;
		}

		void ISelectHandler.OnSelect (BaseEventData eventData)
		{
			// Captured again on every select, so color changes made while unselected are what gets
			// restored.
			_prevColor = gameObject.GetComponentInChildren<Text>().color;
			gameObject.GetComponentInChildren<Text>().color = selectedColor;
		}

		public void OnDeselect (BaseEventData eventData)
		{
			gameObject.GetComponentInChildren<Text>().color = _prevColor;
		}

		public void OnDisable()
		{
			// in case we are selected still when we are deactivated
			gameObject.GetComponentInChildren<Text>().color = _prevColor;
		}

	}
}
