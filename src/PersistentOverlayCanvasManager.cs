/*
 * Keeps the overlays that outlive scenes and switches them on or off with SetActive. Show and Hide
 * skip a null overlay, so an unassigned field does nothing instead of throwing. The saving pair
 * toggles only the saving object.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
	/// Holds the overlays that outlive scenes: attract mode, no joysticks, in-level team config, saving.
	public class PersistentOverlayCanvasManager : PersistentSingleton<PersistentOverlayCanvasManager>
	{
		public GameObject attractMode;
		public MenuNoJoysticks noJoysticks;
		public MenuTeamConfigInLevel inLevelTeamConfig;
		public GameObject saving;

		public virtual void Show(GameObject overlay)
		{
			if (overlay != null)
			{
				overlay.SetActive(true);
			}
		}

		public virtual void Hide(GameObject overlay)
		{
			if (overlay != null)
			{
				overlay.SetActive(false);
			}
		}

		public virtual void ShowSaving()
		{
			Show(saving);
		}

		public virtual void HideSaving()
		{
			Hide(saving);
		}
	}
}
