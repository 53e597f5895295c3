/*
 * Runs the options menu over the current save slot's options object, which is fetched in Awake so
 * that Start can fill the sliders and toggles from it. Start also sets up the reset confirmation
 * and shows or hides the credits, intro and outro buttons according to the game mode. UI callbacks
 * write changes into that options object and set a dirty flag, and the object is saved when the
 * menu is disabled, but only if something changed. Resolution and anti-aliasing go straight to
 * JoggernautsGraphics instead. Resolution is picked through a three-toggle wheel that steps
 * through Screen.resolutions. After each rumble, resolution or anti-aliasing change, explicit
 * controller navigation is rebuilt so that up and down land on the active toggle of each group.
 */
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.Tools;
using Rewired;
using FMODUnity;
namespace DalviBex.Joggernauts
{
	public class MenuOptionsManager : ManagedOverlaidMenu, IManagedOverlaidMenu
	{
		public Slider musicVolumeSlider;

		public Slider sfxVolumeSlider;

		public Slider screenshakeSlider;

		public Slider milkshakeSlider;

		public Button creditsButton;

		public Button introButton;

		public GameObject resolutionParent;

		public GameObject antiAliasingParent;

		public GameObject creditsButtonParent;

		public GameObject introButtonParent;

		public GameObject outroButtonParent;

		public GameObject postlevelButtonsParent;

		public Toggle rumbleOnToggle;

		public Toggle rumbleOffToggle;

		public Text rumbleToggleOnDeselectedText;

		public Text rumbleToggleOffDeselectedText;

		public Toggle resolution0Toggle;

		public Toggle resolution1Toggle;

		public Toggle resolution2Toggle;

		public Text resolutionToggle0DeselectedText;

		public Text resolutionToggle1DeselectedText;

		public Text resolutionToggle2DeselectedText;

		public Toggle antiAliasing4xToggle;

		public Toggle antiAliasing2xToggle;

		public Toggle antiAliasingOffToggle;

		public Text antiAliasingToggle4xDeselectedText;

		public Text antiAliasingToggle2xDeselectedText;

		public Text antiAliasingToggleOffDeselectedText;

		public Color toggleOffColorSelected;

		public Color toggleOffColorDeselected;

		public GameObject placeholder;

		public GameObject confirmDefaultsCanvas;

		/// <summary>
		/// Which of the three resolution toggles (0 to 2) is on. ResolutionPickerChange compares a
		/// new index with it to decide which way to step.
		/// </summary>
		private int _lastResolutionPickerIndex;

		/// <summary>
		/// Index into Screen.resolutions of the entry shown on the active resolution toggle and
		/// applied by SetResolution.
		/// </summary>
		private int _realResolutionsIndex;

		/// <summary>
		/// Options object taken from the current save slot. Sliders and rumble toggles edit it, and
		/// it is fetched again after a reset to defaults.
		/// </summary>
		private JoggernautsSaveOptionData data;

		/// <summary>
		/// Set by slider and rumble changes only, and read in OnDisable to decide whether to save.
		/// </summary>
		private bool dataIsDirty;

		[EventRef]
		public string sfxVolumeChange;

		protected override void Awake()
		{
			base.Awake();
			data = MenuPersistentData.Instance.SaveSlotData.options;
		}

		private void Start()
		{
			InitConfirmation(confirmDefaultsCanvas);
			SetupFromOptions();
			SetupButtonsFromContext();
		}

		protected override void SetupWhoCanControlMenu()
		{
		}

		protected override void HandleInputFromAnyPlayer()
		{
			if (JoggernautsJoystickManager.HasMenuRewired)
			{
				HandlePlayerInput(JoggernautsJoystickManager.MenuRewired);
			}
			else
			{
				base.HandleInputFromAnyPlayer();
			}
		}

		protected override bool HandlePlayerInput(Player rwPlayer)
		{
			// A false result from the base check is passed on. Each action handled below also
			// returns false, so true means nothing here acted.
			if (!base.HandlePlayerInput(rwPlayer))
			{
				return false;
			}
			// The second UI action opens the reset-to-defaults confirmation for the pressing
			// player. Submit leaves the menu.
			if (rwPlayer.GetButtonDown(RwAction.UIAction2))
            {
            	ResetAllOptions(rwPlayer.id);
            	return false;
            }
            else if (rwPlayer.GetButtonDown(RwAction.UISubmit))
            {
            	CloseOptions();
            	return false;
            }
            // In debug builds only, key 9 or the third UI action rigs the save slot through
            // DebugCheats.
            if (Debug.isDebugBuild)
            {
            	if (Input.GetKeyDown("9")
            	|| rwPlayer.GetButtonDown(RwAction.UIAction3))
            	{
            		DebugCheats.MajorlyRigSaveSlot(true, true, false, true);
            		return false;
            	}
            }
            return true;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			// Nothing is written back to the save when no option changed while the menu was open.
			if (dataIsDirty)
			{
				MenuPersistentData.Instance.SaveOptionsForCurrentSaveIndex(data);
			}
		}

		private void SetupButtonsFromContext()
		{
			// Credits, intro and outro are offered only in Options mode, and the outro also
			// depends on SetupOutroVisible. In any other mode every one of them is hidden, along
			// with the placeholder and the debug postlevel buttons.
			if (MenuPersistentData.Instance.currentMode == GameMode.Options)
			{
				creditsButtonParent.SetActive(true);
				introButtonParent.SetActive(true);
				SetupOutroVisible();
			}
			else
			{
				creditsButtonParent.SetActive(false);
				introButtonParent.SetActive(false);
				outroButtonParent.SetActive(false);
				placeholder.SetActive(false);
				postlevelButtonsParent.SetActive(false);
			}
		}

		private void SetupFromOptions()
		{
			musicVolumeSlider.value = data.musicVolume;
            sfxVolumeSlider.value = data.sfxVolume;
			screenshakeSlider.value = data.screenshake;
			milkshakeSlider.value = data.milkshake;
			rumbleOnToggle.isOn = data.wantsRumble;
			rumbleOffToggle.isOn = !data.wantsRumble;
			int antiAliasing = JoggernautsGraphics.GetAntiAliasing();
			antiAliasing4xToggle.isOn = (antiAliasing == 4);
			antiAliasing2xToggle.isOn = (antiAliasing == 2);
			antiAliasingOffToggle.isOn = (antiAliasing == 0);
			// Takes the first resolution whose width matches the current screen, and height is not
			// compared. If none matches, _realResolutionsIndex keeps its earlier value, which is 0
			// on the first run.
			for (int i = 0; i < Screen.resolutions.Length; i++)
			{
				Resolution resolution = Screen.resolutions[i];
				if (resolution.width == Screen.width)
				{
					_realResolutionsIndex = i;
					break;
				}
			}
			// With the last index set to 0, calling with 0 steps nothing. It only sets the toggle
			// states and positions and writes the matched resolution into the active label.
			_lastResolutionPickerIndex = 0;
			ResolutionPickerChange(0);
			SetupExplicitNavigation();
		}

		private void SetupExplicitNavigation()
		{
			// Navigation is a struct, so each copy is edited and then assigned back to its
			// selectable; without the assignments nothing changes.
			Navigation sfxNavigation = sfxVolumeSlider.navigation;
			Navigation screenshakeNavigation = screenshakeSlider.navigation;
			sfxNavigation.mode = Navigation.Mode.Explicit;
			screenshakeNavigation.mode = Navigation.Mode.Explicit;
			// Moving down from sfx and up from screenshake lands on whichever rumble toggle is on.
			if (data.wantsRumble)
			{
				sfxNavigation.selectOnDown = rumbleOnToggle;
				screenshakeNavigation.selectOnUp = rumbleOnToggle;
			}
			else
			{
				sfxNavigation.selectOnDown = rumbleOffToggle;
				screenshakeNavigation.selectOnUp = rumbleOffToggle;
			}
			sfxNavigation.selectOnUp = musicVolumeSlider;
			screenshakeNavigation.selectOnDown = milkshakeSlider;
			sfxVolumeSlider.navigation = sfxNavigation;
			screenshakeSlider.navigation = screenshakeNavigation;
			Navigation milkshakeNavigation = milkshakeSlider.navigation;
			Navigation creditsNavigation = creditsButton.navigation;
			Navigation antiAliasing4xNavigation = antiAliasing4xToggle.navigation;
			Navigation antiAliasing2xNavigation = antiAliasing2xToggle.navigation;
			Navigation antiAliasingOffNavigation = antiAliasingOffToggle.navigation;
			Navigation resolution0Navigation = resolution0Toggle.navigation;
			Navigation resolution1Navigation = resolution1Toggle.navigation;
			Navigation resolution2Navigation = resolution2Toggle.navigation;
			milkshakeNavigation.mode = Navigation.Mode.Explicit;
			creditsNavigation.mode = Navigation.Mode.Explicit;
			antiAliasing4xNavigation.mode = Navigation.Mode.Explicit;
			antiAliasing2xNavigation.mode = Navigation.Mode.Explicit;
			antiAliasingOffNavigation.mode = Navigation.Mode.Explicit;
			resolution0Navigation.mode = Navigation.Mode.Explicit;
			resolution1Navigation.mode = Navigation.Mode.Explicit;
			resolution2Navigation.mode = Navigation.Mode.Explicit;
			// The slider and button next to each toggle group are linked to that group's active
			// toggle: the shown resolution toggle, or the anti-aliasing toggle matching the
			// current setting.
			milkshakeNavigation.selectOnDown = GetLastResolutionToggle();
			antiAliasing4xNavigation.selectOnUp = GetLastResolutionToggle();
			antiAliasing2xNavigation.selectOnUp = GetLastResolutionToggle();
			antiAliasingOffNavigation.selectOnUp = GetLastResolutionToggle();
			resolution0Navigation.selectOnDown = GetLastAntiAliasingToggle();
			resolution1Navigation.selectOnDown = GetLastAntiAliasingToggle();
			resolution2Navigation.selectOnDown = GetLastAntiAliasingToggle();
			creditsNavigation.selectOnUp = GetLastAntiAliasingToggle();
			milkshakeSlider.navigation = milkshakeNavigation;
			antiAliasing4xToggle.navigation = antiAliasing4xNavigation;
			antiAliasing2xToggle.navigation = antiAliasing2xNavigation;
			antiAliasingOffToggle.navigation = antiAliasingOffNavigation;
			resolution0Toggle.navigation = resolution0Navigation;
			resolution1Toggle.navigation = resolution1Navigation;
			resolution2Toggle.navigation = resolution2Navigation;
			creditsButton.navigation = creditsNavigation;
		}

		private void SetupOutroVisible()
		{
			// The outro button appears in Options mode once the save has seen the outro, or in
			// debug builds when milkshake lies strictly between 0.75 and 0.85. Otherwise the
			// placeholder takes its place.
			if (MenuPersistentData.Instance.currentMode == GameMode.Options
				&& (MenuPersistentData.Instance.CurrentSaveHasSeenOutro() || (Debug.isDebugBuild && data.milkshake > 0.75f && data.milkshake < 0.85f)))
			{
				outroButtonParent.SetActive(true);
				placeholder.SetActive(false);
			}
			else
			{
				outroButtonParent.SetActive(false);
				placeholder.SetActive(true);
			}
			if (Debug.isDebugBuild)
			{
				// Debug override: milkshake strictly between 0.25 and 0.35 shows the postlevel
				// buttons and the outro button, whatever the check above decided.
				if (data.milkshake > 0.25f && data.milkshake < 0.35f)
				{
					postlevelButtonsParent.SetActive(true);
					outroButtonParent.SetActive(true);
					placeholder.SetActive(false);
				}
				else
				{
					postlevelButtonsParent.SetActive(false);
				}
			}
		}

		/// <summary>
		/// The slider is matched by reference to pick which option to update. Screenshake and
		/// milkshake only change the options object.
		/// </summary>
		public void SliderValueChanged(Slider slider)
		{
			dataIsDirty = true;
			if (slider == musicVolumeSlider)
			{
				data.musicVolume = slider.value;
				// Volume is written into SaveSlotData.options as well, just before the FMOD
				// volumes are set from the save slot data.
				MenuPersistentData.Instance.SaveSlotData.options.musicVolume = slider.value;
				MenuPersistentData.Instance.SetFMODVolumesBasedOnSaveSlotData();
			}
			else if (slider == sfxVolumeSlider)
			{
				data.sfxVolume = slider.value;
				MenuPersistentData.Instance.SaveSlotData.options.sfxVolume = slider.value;
				MenuPersistentData.Instance.SetFMODVolumesBasedOnSaveSlotData();
				// Plays the assigned event so the new sfx level can be heard at once.
				RuntimeManager.PlayOneShot(sfxVolumeChange);
			}
			else if (slider == screenshakeSlider)
            {
            	data.screenshake = slider.value;
            }
            else if (slider == milkshakeSlider)
            {
            	data.milkshake = slider.value;
            }
		}

		/// <summary>
		/// The navigation rebuild is needed because the sfx and screenshake links point at the
		/// active rumble toggle. Every Rewired player gets a "gui-select" rumble so the change can
		/// be felt.
		/// </summary>
		public void SetRumbleOn()
		{
			dataIsDirty = true;
			data.wantsRumble = true;
			SetupExplicitNavigation();
			rumbleToggleOnDeselectedText.color = toggleOffColorSelected;
			rumbleToggleOffDeselectedText.color = toggleOffColorSelected;
			for (int i = 0; i < ReInput.players.playerCount; i++)
			{
				Player rwPlayer = ReInput.players.GetPlayer(i);
				PlayerRumble playerRumble = PlayerRumble.GetPlayerRumble(null, rwPlayer);
				playerRumble.Play("gui-select");
			}
		}

		public void SetRumbleOff()
		{
			dataIsDirty = true;
			data.wantsRumble = false;
			SetupExplicitNavigation();
			rumbleToggleOnDeselectedText.color = toggleOffColorSelected;
			rumbleToggleOffDeselectedText.color = toggleOffColorSelected;
		}

		/// <summary>
		/// Called when focus leaves the rumble group, to switch both labels to the deselected
		/// colour.
		/// </summary>
		public void SetRumbleDeselected()
		{
			rumbleToggleOnDeselectedText.color = toggleOffColorDeselected;
			rumbleToggleOffDeselectedText.color = toggleOffColorDeselected;
		}

		/// <summary>
		/// Steps the wheel, then applies only the width of the chosen Screen.resolutions entry
		/// before rebuilding navigation.
		/// </summary>
		public void SetResolution(int index)
		{
			ResolutionPickerChange(index);
			JoggernautsGraphics.SetResolutionWidth(Screen.resolutions[_realResolutionsIndex].width);
			JoggernautsGraphics.ApplyResolution();
			SetupExplicitNavigation();
			resolutionToggle0DeselectedText.color = toggleOffColorSelected;
			resolutionToggle1DeselectedText.color = toggleOffColorSelected;
			resolutionToggle2DeselectedText.color = toggleOffColorSelected;
		}

		public void SetResolutionDeselected()
		{
			resolutionToggle0DeselectedText.color = toggleOffColorDeselected;
			resolutionToggle1DeselectedText.color = toggleOffColorDeselected;
			resolutionToggle2DeselectedText.color = toggleOffColorDeselected;
		}

		/// <summary>
		/// The three toggles act as a wheel: moving forward (0→1, 1→2, 2→0) steps the real index by
		/// +1, moving back steps it by -1, and the same index steps nothing. Example: last 2, new 0
		/// gives +1. With 3 resolutions at real index 2, going from 0 to 1 gives 3, which wraps to
		/// 0; below 0 wraps to the last entry.
		/// </summary>
		private void ResolutionPickerChange(int index)
		{
			if (_lastResolutionPickerIndex == 0)
			{
				if (index == 1)
				{
					_realResolutionsIndex++;
				}
				else if (index == 2)
				{
					_realResolutionsIndex--;
				}
			}
			else if (_lastResolutionPickerIndex == 1)
			{
				if (index == 2)
				{
					_realResolutionsIndex++;
				}
				else if (index == 0)
				{
					_realResolutionsIndex--;
				}
			}
			else if (_lastResolutionPickerIndex == 2)
			{
				if (index == 0)
				{
					_realResolutionsIndex++;
				}
				else if (index == 1)
				{
					_realResolutionsIndex--;
				}
			}
			if (_realResolutionsIndex < 0)
			{
				_realResolutionsIndex = Screen.resolutions.Length - 1;
			}
			else if (_realResolutionsIndex >= Screen.resolutions.Length)
			{
				_realResolutionsIndex = 0;
			}
			_lastResolutionPickerIndex = index;
			resolution0Toggle.isOn = (_lastResolutionPickerIndex == 0);
			resolution1Toggle.isOn = (_lastResolutionPickerIndex == 1);
			resolution2Toggle.isOn = (_lastResolutionPickerIndex == 2);
			// The active toggle sits at x 0 and the other two are moved to x 400.
			resolution0Toggle.GetComponent<RectTransform>().anchoredPosition = new Vector3((_lastResolutionPickerIndex != 0) ? 400f : 0f, 0f, 0f);
			resolution1Toggle.GetComponent<RectTransform>().anchoredPosition = new Vector3((_lastResolutionPickerIndex != 1) ? 400f : 0f, 0f, 0f);
			resolution2Toggle.GetComponent<RectTransform>().anchoredPosition = new Vector3((_lastResolutionPickerIndex != 2) ? 400f : 0f, 0f, 0f);
			// Every Text under the active toggle is set to "widthxheight", for example
			// "1920x1080".
			foreach (Text label in GetLastResolutionToggle().GetComponentsInChildren<Text>())
			{
				Resolution resolution = Screen.resolutions[_realResolutionsIndex];
				label.text = resolution.width + "x" + resolution.height;
			}
		}

		/// <summary>
		/// Any index other than 0 or 1 yields toggle 2.
		/// </summary>
		private Toggle GetLastResolutionToggle()
		{
			if (_lastResolutionPickerIndex == 0)
			{
				return resolution0Toggle;
			}
			if (_lastResolutionPickerIndex == 1)
			{
				return resolution1Toggle;
			}
			return resolution2Toggle;
		}

		/// <summary>
		/// The value comes from the UI and is passed straight through. Navigation is rebuilt
		/// afterwards because GetLastAntiAliasingToggle reads the graphics setting that was just
		/// applied.
		/// </summary>
		public void SetAntiAliasing(int value)
		{
			JoggernautsGraphics.SetAntiAliasing(value);
			JoggernautsGraphics.ApplyAntiAliasing();
			SetupExplicitNavigation();
			antiAliasingToggle4xDeselectedText.color = toggleOffColorSelected;
			antiAliasingToggle2xDeselectedText.color = toggleOffColorSelected;
			antiAliasingToggleOffDeselectedText.color = toggleOffColorSelected;
		}

		public void SetAntiAliasingDeselected()
		{
			antiAliasingToggle4xDeselectedText.color = toggleOffColorDeselected;
			antiAliasingToggle2xDeselectedText.color = toggleOffColorDeselected;
			antiAliasingToggleOffDeselectedText.color = toggleOffColorDeselected;
		}

		/// <summary>
		/// Maps 4 and 2 to their toggles. Any other value, 0 included, maps to the off toggle.
		/// </summary>
		private Toggle GetLastAntiAliasingToggle()
		{
			int antiAliasing = JoggernautsGraphics.GetAntiAliasing();
			if (antiAliasing == 4)
			{
				return antiAliasing4xToggle;
			}
			if (antiAliasing == 2)
			{
				return antiAliasing2xToggle;
			}
			return antiAliasingOffToggle;
		}

		/// <summary>
		/// In debug builds, leaving the milkshake slider re-checks its value ranges so the hidden
		/// outro and postlevel buttons can appear or disappear.
		/// </summary>
		public void MilkshakeSliderDeselected()
		{
			if (Debug.isDebugBuild)
			{
				SetupOutroVisible();
			}
		}

		/// <summary>
		/// Default -1 is used when the request comes from a button press and not from a specific
		/// player's input.
		/// </summary>
		private void ResetAllOptions(int requestingRwPlayerId = -1)
		{
			ShowConfirmation (confirmDefaultsCanvas, requestingRwPlayerId);
		}
		
		public void ButtonPressedDefaults()
		{
			ResetAllOptions();
		}

		public void CloseOptions()
		{
			// Inside a level the menu marks itself as exiting and asks the pause menu to close it.
			// Elsewhere the scene manager goes back.
			if (JoggernautsGameManager.JogInstance.InALevel)
			{
				_isExiting = true;
				MenuPause.Instance.OptionsScreenWantsClose();
			}
			else
			{
				JoggernautsSceneManager.MenuWantsBack();
			}
		}

		public void ButtonPressedConfirmationCancel()
		{
			HideConfirmation(confirmDefaultsCanvas);
		}

		/// <summary>
		/// Graphics and slot options are reset. data is fetched again so the menu edits the reset
		/// options, and then the whole UI is refilled.
		/// </summary>
		public void ButtonPressedConfirmationConfirm()
		{
			Debug.Log("resetting all options.");
			JoggernautsGraphics.Reset();
			MenuPersistentData.Instance.ResetCurrentSaveSlotOptions();
			data = MenuPersistentData.Instance.SaveSlotData.options;
			SetupFromOptions();
			HideConfirmation(confirmDefaultsCanvas);
		}

		public void ButtonPressedCredits()
		{
			// Any overlaid scene is popped before the transition to the credits scene.
			JoggernautsSceneManager.PopAnyOverlaidScene();
			JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Menu050_credits);
		}

		public void ButtonPressedIntro()
		{
			JoggernautsSceneManager.ImmediatelyGoToNonShipMenuScene(SceneName.Story210_intro);
		}
		
		public void ButtonPressedOutro()
		{
			// The postlevel manager is prepared with the current slot's outro before the postlevel
			// scene opens.
			MenuPostlevelSceneManager.Instance.SetupForCurrentSaveSlotOutro();
			JoggernautsSceneManager.OpenStoryPostlevelScene();
		}

		public void ButtonPressedOpenPostlevelScene()
		{
			// Each debug postlevel button queues one story scene and then opens the postlevel
			// scene.
			MenuPostlevelSceneManager.Instance.AddPostlevelScene(SceneName.Story240_postlevel);
			JoggernautsSceneManager.OpenStoryPostlevelScene();
		}

		public void ButtonPressedOpenPostlevelTrophies1()
		{
			MenuPostlevelSceneManager.Instance.AddPostlevelScene(SceneName.Story260_trophiesIncomplete);
			JoggernautsSceneManager.OpenStoryPostlevelScene();
		}

		public void ButtonPressedOpenPostlevelTrophies2()
		{
			MenuPostlevelSceneManager.Instance.AddPostlevelScene(SceneName.Story270_trophiesAllGold);
			JoggernautsSceneManager.OpenStoryPostlevelScene();
		}

		public void ButtonPressedOpenPostlevelTrophies3()
		{
			MenuPostlevelSceneManager.Instance.AddPostlevelScene(SceneName.Story280_trophiesAllSecret);
			JoggernautsSceneManager.OpenStoryPostlevelScene();
		}
	}
}
