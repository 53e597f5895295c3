/*
 * World selection menu. Start reads the unlock flags from the current save slot to show the locked
 * or unlocked art for worlds 2 and 3, and it shows the platinum row only when secret trophies are
 * unlocked. It plays an unlock animation if one was requested through the static
 * worldMapToAnimate, then selects a world button. By default the selection is the world of the
 * current level, with that world's name, thumbnail and trophy counts. Pressing an unlocked world
 * opens the overmap, and the second UI action opens the trophies overlay.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
	public class MenuWorldSelectManager : ManagedMenu<MenuWorldSelectManager>, IHandlesJoystickAssertFailure, IManagedMenu
	{
		// all instances created in the Editor

		public Button world1Button;
		public GameObject world2LockedParent;
		public GameObject world2UnlockedParent;
		public Button world2Button;
		public GameObject world3LockedParent;
		public GameObject world3UnlockedParent;
		public Button world3Button;
		public Text selectedWorldName;
		public Text selectedGoldTrophyCount;
		public Text selectedPlatTrophyCount;
		public Text selectedGoldTrophyMax;
		public Text selectedPlatTrophyMax;
		public GameObject platinumTrophyParent;
		public Image currentWorldThumb;
		public Sprite[] worldThumbs;
		/// <summary>
		/// Static and public, so the request lives outside any instance. Start plays the matching
		/// animation once and resets the field to None.
		/// </summary>
		public static WorldID worldMapToAnimate = WorldID.None;
		public Animator world2UnlockAnim;
		public Animator world3UnlockAnim;


		// variables

		private bool hasUnlockedWorld2;
		private bool hasUnlockedWorld3;

		protected override void Awake()
		{
			base.Awake();
		}
		
		private void Start()
		{
			platinumTrophyParent.SetActive(MenuPersistentData.Instance.CurrentSaveHasUnlockedSecretTrophies());
			
			hasUnlockedWorld2 = MenuPersistentData.Instance.SaveSlotData.storyProgress.hasUnlockedWorld2;
			hasUnlockedWorld3 = MenuPersistentData.Instance.SaveSlotData.storyProgress.hasUnlockedWorld3;
			
			// When world 3 is unlocked, both worlds show as unlocked whatever the world 2 flag
			// says.
			if (hasUnlockedWorld3)
			{
				world2LockedParent.SetActive(false);
				world2UnlockedParent.SetActive(true);
				world3LockedParent.SetActive(false);
				world3UnlockedParent.SetActive(true);
			} else if (hasUnlockedWorld2)
			{
				world2LockedParent.SetActive(false);
				world2UnlockedParent.SetActive(true);
				world3LockedParent.SetActive(true);
				world3UnlockedParent.SetActive(false);
			}
			else
			{
				world2LockedParent.SetActive(true);
				world2UnlockedParent.SetActive(false);
				world3LockedParent.SetActive(true);
				world3UnlockedParent.SetActive(false);
			}
			
			// None makes SetupSelectedWorldButton fall back to the world of the current level.
			WorldID stateToPutCursorOn = WorldID.None;
			
			if (worldMapToAnimate == WorldID.World2)
			{
				stateToPutCursorOn = WorldID.World2;
				world2UnlockAnim.Play("WorldUnlock");
			} else if (worldMapToAnimate == WorldID.World3)
			{
				stateToPutCursorOn = WorldID.World3;
				world3UnlockAnim.Play("WorldUnlock");
			}
			
			// The reset stops the animation from playing again the next time this menu starts.
			worldMapToAnimate = WorldID.None;
			
			SetupSelectedWorldButton(stateToPutCursorOn);
		}
		
		public override void GoBack()
		{
			base.GoBack();
			JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Shared120_characters);
		}
		
		public override void OnPopOverlaid(IManagedOverlaidMenu overlaidMenu)
		{
			base.OnPopOverlaid(overlaidMenu);
			// With no argument, the selection and info go back to the current level's world after
			// an overlay is popped.
			SetupSelectedWorldButton();
		}

		public override void HandleJoystickAssertFailure()
		{
			JoggernautsSceneManager.ReturnToControllersMenu();
		}

		protected override bool HandlePlayerInput(Rewired.Player rwPlayer)
		{
			if(!base.HandlePlayerInput(rwPlayer))
			{
				return false;
			}
			
			// Opening the trophies also returns false, the same result as when the base handler
			// rejects the input.
			if (rwPlayer.GetButtonDown(RwAction.UIAction2))
			{
				GoToTrophiesScreen();
				return false;
			}
			
			return true;
		}

		protected void SetupSelectedWorldButton(WorldID world = WorldID.None)
		{
			WorldID useWorldID = world;
			
			// Example: with no world given and the current level in world 2, world 2's button and
			// info are selected. With no current level, world 1 is selected.
			if (useWorldID == WorldID.None && MenuPersistentData.Instance.currentLevelID != LevelID.None)
			{
				useWorldID = JoggernautsStoryInfo.LevelLookup[
					MenuPersistentData.Instance.currentLevelID].worldIdentifier;
			}
			
			if (useWorldID == WorldID.World3) {
				// The indexes passed are 0, 1 and 2 for worlds 1, 2 and 3.
				SetSelectedInfoForWorldAtIndex(2);
				EventSystem.current.SetSelectedGameObject(world3Button.gameObject);
			} else if (useWorldID == WorldID.World2)
			{
				SetSelectedInfoForWorldAtIndex(1);
				EventSystem.current.SetSelectedGameObject(world2Button.gameObject);
			}
			else
			{
				SetSelectedInfoForWorldAtIndex(0);
				EventSystem.current.SetSelectedGameObject(world1Button.gameObject);
			}
		}

		public void SetSelectedInfoForWorldAtIndex(int worldIndex)
		{
			// The same index picks the world ID and the thumbnail, so AllWorldIDs and worldThumbs
			// must share their order.
			WorldID worldToSelect = JoggernautsStoryInfo.AllWorldIDs()[worldIndex];
			World world = JoggernautsStoryInfo.WorldLookup[worldToSelect];
			
			selectedWorldName.text = world.name.ToUpper();
			currentWorldThumb.sprite = worldThumbs[worldIndex];
			
			JoggernautsSaveStoryProgressData storyProgress = MenuPersistentData.Instance.SaveSlotData.storyProgress;
			
			// Any other ID leaves the previous counts on screen.
			switch (worldToSelect)
			{
				case WorldID.World1:
					selectedGoldTrophyCount.text = storyProgress.world1GoldTrophyCount.ToString();
					selectedPlatTrophyCount.text = storyProgress.world1SecretTrophyCount.ToString();
					break;
				case WorldID.World2:
					selectedGoldTrophyCount.text = storyProgress.world2GoldTrophyCount.ToString();
					selectedPlatTrophyCount.text = storyProgress.world2SecretTrophyCount.ToString();
					break;
				case WorldID.World3:
					selectedGoldTrophyCount.text = storyProgress.world3GoldTrophyCount.ToString();
					selectedPlatTrophyCount.text = storyProgress.world3SecretTrophyCount.ToString();
					break;
			}

			// The maximums carry a leading slash so that they read after the counts, for example 3
			// then /5.
			selectedGoldTrophyMax.text = "/" + world.MaxGoldTrophiesInWorld;
			selectedPlatTrophyMax.text = "/" + world.MaxSecretTrophiesInWorld;
		}
		
		public void ButtonPressedForWorldAtIndex(int worldIndex)
		{
			// go to this world

			if (worldIndex == 1 && !hasUnlockedWorld2)
			{
				// A press on a locked world is ignored: index 1 needs world 2 unlocked and index 2
				// needs world 3.
				return;
			}
			else if (worldIndex == 2 && !hasUnlockedWorld3)
			{
				return;
			}
			
			WorldID worldToSelect = JoggernautsStoryInfo.AllWorldIDs()[worldIndex];

			WorldID currentWorldID = WorldID.None;

			if (MenuPersistentData.Instance.currentLevelID != LevelID.None)
			{
				currentWorldID = JoggernautsStoryInfo.LevelLookup[
					MenuPersistentData.Instance.currentLevelID].worldIdentifier;
			}

			// Within the same world the current level is kept. Switching worlds moves to that
			// world's first level.
			if (currentWorldID != worldToSelect)
			{
				MenuPersistentData.Instance.currentLevelID
					= JoggernautsStoryInfo.WorldLookup[worldToSelect].GetFirstLevel().identifier;
			}

			JoggernautsSceneManager.OpenOvermapScene();
		}

		public void GoToTrophiesScreen()
		{
			MenuPersistentData.MenuSFXPlayButtonSelectionPressed();
			JoggernautsSceneManager.PushOverlaidScene(SceneName.Menu060_trophies);
		}
	}
}
