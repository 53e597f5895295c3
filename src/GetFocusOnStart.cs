/*
 * Makes its own object the event system's selected UI element on Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace DalviBex.Joggernauts
{
	public class GetFocusOnStart : MonoBehaviour {
		protected virtual void Start() {
			EventSystem.current.SetSelectedGameObject(this.gameObject);
		}
	}
}
