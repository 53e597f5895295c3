/*
 * Makes the Button on this object send the same back request to the scene manager that the
 * UICancel input sends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DalviBex.Joggernauts;
using MoreMountains.Tools;
using Rewired;

namespace DalviBex.Joggernauts
{
	public class MenuBackButton : MonoBehaviour
	{
		private Button backButton;

		private void Start()
		{
			backButton = GetComponent<Button>();
			backButton.onClick.AddListener(BackButtonPressed);
		}

		private void BackButtonPressed()
		{
			JoggernautsSceneManager.MenuWantsBack();
		}
	}
}
