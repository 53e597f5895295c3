/*
 * Makes a UI Button repeat its click while it is held. Pointer down starts a timer, and every 0.1
 * unscaled seconds held invokes the button's onClick again; pointer up or leaving the button stops
 * it.
 */
using UnityEngine;
using MoreMountains.Tools;
using Rewired;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace DalviBex.Joggernauts {
	public class MenuContinuousButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {
		private Button button;
		private bool isFiring;
		private float repeatSeconds;
		private static float maxRepeatSeconds = 0.1f;

		// Start is called before the first frame update
		void Start() {
			button = GetComponent<Button>();
		}

		// Update is called once per frame
		void Update() {
			if (isFiring) {
				repeatSeconds += Time.unscaledDeltaTime;
				// The first repeat comes 0.1 s after the press, because OnPointerDown zeroes the
				// timer.
				if (repeatSeconds >= maxRepeatSeconds) {
					button.onClick.Invoke();
					repeatSeconds = 0f;
				}
			}
		}

		public void OnPointerDown(PointerEventData eventData) {
			repeatSeconds = 0f;
			isFiring = true;
		}

		public void OnPointerUp(PointerEventData eventData) {
			isFiring = false;
		}

		public void OnPointerExit(PointerEventData eventData) {
			isFiring = false;
		}
	}
}
