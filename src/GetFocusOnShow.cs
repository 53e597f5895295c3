using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace DalviBex.Joggernauts
{
	/// <summary>
	/// takes the focus one frame after being enabled, for items that are enabled later and should
	/// take the focus; GetFocusOnStart will do the job for objects already enabled
	/// </summary>
	public class GetFocusOnShow : MonoBehaviour {
		protected Boolean _focusNextFrame;

		protected virtual void Start() {
			EventSystem.current.SetSelectedGameObject(this.gameObject);
		}

		protected virtual void OnEnable () 
		{
			_focusNextFrame = true;

			// make sure nothing else takes the focus we might want to keep
			EventSystem.current.SetSelectedGameObject(null);
		}

		public virtual void Update()
		{
			if(_focusNextFrame) {
				_focusNextFrame = false;

				EventSystem.current.SetSelectedGameObject(this.gameObject);
			}
		}
	}
}
