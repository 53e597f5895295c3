/*
 * Marks the outro as watched when the scene starts, and shows the no-joysticks screen after a
 * joystick assert failure when none is connected.
 */
using UnityEngine;

using MoreMountains.Tools;
using Rewired;
namespace DalviBex.Joggernauts
{
	public class MenuOutroManager : ManagedMenu<MenuOutroManager>, IHandlesJoystickAssertFailure, IManagedMenu
	{
		private void Start()
		{
			MenuPersistentData.Instance.SetOutroWatched();
		}

		public override void HandleJoystickAssertFailure()
		{
			base.HandleJoystickAssertFailure();
			if (ReInput.controllers.joystickCount == 0)
			{
				MenuNoJoysticks.Show();
			}
		}

	}
}
