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

		private int _lastResolutionPickerIndex;

		private int _realResolutionsIndex;

		private JoggernautsSaveOptionData data;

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
			if (!base.HandlePlayerInput(rwPlayer))
			{
				return false;
			}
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
			if (dataIsDirty)
			{
				MenuPersistentData.Instance.SaveOptionsForCurrentSaveIndex(data);
			}
		}

		private void SetupButtonsFromContext()
		{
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
			this.musicVolumeSlider.value = this.data.musicVolume;
            this.sfxVolumeSlider.value = this.data.sfxVolume;
			this.screenshakeSlider.value = this.data.screenshake;
			this.milkshakeSlider.value = this.data.milkshake;
			this.rumbleOnToggle.isOn = this.data.wantsRumble;
			this.rumbleOffToggle.isOn = !this.data.wantsRumble;
			int antiAliasing = JoggernautsGraphics.GetAntiAliasing();
			this.antiAliasing4xToggle.isOn = (antiAliasing == 4);
			this.antiAliasing2xToggle.isOn = (antiAliasing == 2);
			this.antiAliasingOffToggle.isOn = (antiAliasing == 0);
			for (int i = 0; i < Screen.resolutions.Length; i++)
			{
				Resolution resolution = Screen.resolutions[i];
				if (resolution.width == Screen.width)
				{
					this._realResolutionsIndex = i;
					break;
				}
			}
			this._lastResolutionPickerIndex = 0;
			this.ResolutionPickerChange(0);
			this.SetupExplicitNavigation();
		}

		private void SetupExplicitNavigation()
		{
			UnityEngine.UI.Navigation navigation = this.sfxVolumeSlider.navigation;
			UnityEngine.UI.Navigation navigation2 = this.screenshakeSlider.navigation;
			navigation.mode = UnityEngine.UI.Navigation.Mode.Explicit;
			navigation2.mode = UnityEngine.UI.Navigation.Mode.Explicit;
			if (data.wantsRumble)
			{
				navigation.selectOnDown = this.rumbleOnToggle;
				navigation2.selectOnUp = this.rumbleOnToggle;
			}
			else
			{
				navigation.selectOnDown = this.rumbleOffToggle;
				navigation2.selectOnUp = this.rumbleOffToggle;
			}
			navigation.selectOnUp = this.musicVolumeSlider;
			navigation2.selectOnDown = this.milkshakeSlider;
			this.sfxVolumeSlider.navigation = navigation;
			this.screenshakeSlider.navigation = navigation2;
			UnityEngine.UI.Navigation navigation3 = this.milkshakeSlider.navigation;
			UnityEngine.UI.Navigation navigation4 = this.creditsButton.navigation;
			UnityEngine.UI.Navigation navigation5 = this.antiAliasing4xToggle.navigation;
			UnityEngine.UI.Navigation navigation6 = this.antiAliasing2xToggle.navigation;
			UnityEngine.UI.Navigation navigation7 = this.antiAliasingOffToggle.navigation;
			UnityEngine.UI.Navigation navigation8 = this.resolution0Toggle.navigation;
			UnityEngine.UI.Navigation navigation9 = this.resolution1Toggle.navigation;
			UnityEngine.UI.Navigation navigation10 = this.resolution2Toggle.navigation;
			navigation3.mode = UnityEngine.UI.Navigation.Mode.Explicit;
			navigation4.mode = UnityEngine.UI.Navigation.Mode.Explicit;
			navigation5.mode = UnityEngine.UI.Navigation.Mode.Explicit;
			navigation6.mode = UnityEngine.UI.Navigation.Mode.Explicit;
			navigation7.mode = UnityEngine.UI.Navigation.Mode.Explicit;
			navigation8.mode = UnityEngine.UI.Navigation.Mode.Explicit;
			navigation9.mode = UnityEngine.UI.Navigation.Mode.Explicit;
			navigation10.mode = UnityEngine.UI.Navigation.Mode.Explicit;
			navigation3.selectOnDown = this.GetLastResolutionToggle();
			navigation5.selectOnUp = this.GetLastResolutionToggle();
			navigation6.selectOnUp = this.GetLastResolutionToggle();
			navigation7.selectOnUp = this.GetLastResolutionToggle();
			navigation8.selectOnDown = this.GetLastAntiAliasingToggle();
			navigation9.selectOnDown = this.GetLastAntiAliasingToggle();
			navigation10.selectOnDown = this.GetLastAntiAliasingToggle();
			navigation4.selectOnUp = this.GetLastAntiAliasingToggle();
			this.milkshakeSlider.navigation = navigation3;
			this.antiAliasing4xToggle.navigation = navigation5;
			this.antiAliasing2xToggle.navigation = navigation6;
			this.antiAliasingOffToggle.navigation = navigation7;
			this.resolution0Toggle.navigation = navigation8;
			this.resolution1Toggle.navigation = navigation9;
			this.resolution2Toggle.navigation = navigation10;
			this.creditsButton.navigation = navigation4;
		}

		private void SetupOutroVisible()
		{
			if (MenuPersistentData.Instance.currentMode == GameMode.Options
				&& (MenuPersistentData.Instance.CurrentSaveHasSeenOutro() || (Debug.isDebugBuild && this.data.milkshake > 0.75f && this.data.milkshake < 0.85f)))
			{
				this.outroButtonParent.SetActive(true);
				this.placeholder.SetActive(false);
			}
			else
			{
				this.outroButtonParent.SetActive(false);
				this.placeholder.SetActive(true);
			}
			if (Debug.isDebugBuild)
			{
				if (this.data.milkshake > 0.25f && this.data.milkshake < 0.35f)
				{
					this.postlevelButtonsParent.SetActive(true);
					this.outroButtonParent.SetActive(true);
					this.placeholder.SetActive(false);
				}
				else
				{
					this.postlevelButtonsParent.SetActive(false);
				}
			}
		}

		public void SliderValueChanged(Slider slider)
		{
			this.dataIsDirty = true;
			if (slider == this.musicVolumeSlider)
			{
				this.data.musicVolume = slider.value;
				MenuPersistentData.Instance.SaveSlotData.options.musicVolume = slider.value;
				MenuPersistentData.Instance.SetFMODVolumesBasedOnSaveSlotData();
			}
			else if (slider == this.sfxVolumeSlider)
			{
				this.data.sfxVolume = slider.value;
				MenuPersistentData.Instance.SaveSlotData.options.sfxVolume = slider.value;
				MenuPersistentData.Instance.SetFMODVolumesBasedOnSaveSlotData();
				RuntimeManager.PlayOneShot(sfxVolumeChange);
			}
			else if (slider == this.screenshakeSlider)
            {
            	this.data.screenshake = slider.value;
            }
            else if (slider == this.milkshakeSlider)
            {
            	this.data.milkshake = slider.value;
            }
		}

		public void SetRumbleOn()
		{
			this.dataIsDirty = true;
			this.data.wantsRumble = true;
			this.SetupExplicitNavigation();
			this.rumbleToggleOnDeselectedText.color = this.toggleOffColorSelected;
			this.rumbleToggleOffDeselectedText.color = this.toggleOffColorSelected;
			for (int i = 0; i < ReInput.players.playerCount; i++)
			{
				Player rwPlayer = ReInput.players.GetPlayer(i);
				PlayerRumble playerRumble = PlayerRumble.GetPlayerRumble(null, rwPlayer);
				playerRumble.Play("gui-select");
			}
		}

		public void SetRumbleOff()
		{
			this.dataIsDirty = true;
			this.data.wantsRumble = false;
			this.SetupExplicitNavigation();
			this.rumbleToggleOnDeselectedText.color = this.toggleOffColorSelected;
			this.rumbleToggleOffDeselectedText.color = this.toggleOffColorSelected;
		}

		public void SetRumbleDeselected()
		{
			this.rumbleToggleOnDeselectedText.color = this.toggleOffColorDeselected;
			this.rumbleToggleOffDeselectedText.color = this.toggleOffColorDeselected;
		}

		public void SetResolution(int index)
		{
			this.ResolutionPickerChange(index);
			JoggernautsGraphics.SetResolutionWidth(Screen.resolutions[this._realResolutionsIndex].width);
			JoggernautsGraphics.ApplyResolution();
			this.SetupExplicitNavigation();
			this.resolutionToggle0DeselectedText.color = this.toggleOffColorSelected;
			this.resolutionToggle1DeselectedText.color = this.toggleOffColorSelected;
			this.resolutionToggle2DeselectedText.color = this.toggleOffColorSelected;
		}

		public void SetResolutionDeselected()
		{
			this.resolutionToggle0DeselectedText.color = this.toggleOffColorDeselected;
			this.resolutionToggle1DeselectedText.color = this.toggleOffColorDeselected;
			this.resolutionToggle2DeselectedText.color = this.toggleOffColorDeselected;
		}

		private void ResolutionPickerChange(int index)
		{
			if (this._lastResolutionPickerIndex == 0)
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
			else if (this._lastResolutionPickerIndex == 1)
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
			else if (this._lastResolutionPickerIndex == 2)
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
			if (this._realResolutionsIndex < 0)
			{
				this._realResolutionsIndex = Screen.resolutions.Length - 1;
			}
			else if (this._realResolutionsIndex >= Screen.resolutions.Length)
			{
				this._realResolutionsIndex = 0;
			}
			this._lastResolutionPickerIndex = index;
			this.resolution0Toggle.isOn = (this._lastResolutionPickerIndex == 0);
			this.resolution1Toggle.isOn = (this._lastResolutionPickerIndex == 1);
			this.resolution2Toggle.isOn = (this._lastResolutionPickerIndex == 2);
			this.resolution0Toggle.GetComponent<RectTransform>().anchoredPosition = new Vector3((this._lastResolutionPickerIndex != 0) ? 400f : 0f, 0f, 0f);
			this.resolution1Toggle.GetComponent<RectTransform>().anchoredPosition = new Vector3((this._lastResolutionPickerIndex != 1) ? 400f : 0f, 0f, 0f);
			this.resolution2Toggle.GetComponent<RectTransform>().anchoredPosition = new Vector3((this._lastResolutionPickerIndex != 2) ? 400f : 0f, 0f, 0f);
			Text[] componentsInChildren = this.GetLastResolutionToggle().GetComponentsInChildren<Text>();
			Text[] array = componentsInChildren;
			for (int i = 0; i < array.Length; i++)
			{
				Text obj = array[i];
				Resolution resolution = Screen.resolutions[this._realResolutionsIndex];
				obj.text = resolution.width + "x" + resolution.height;
			}
		}

		private Toggle GetLastResolutionToggle()
		{
			if (this._lastResolutionPickerIndex == 0)
			{
				return this.resolution0Toggle;
			}
			if (this._lastResolutionPickerIndex == 1)
			{
				return this.resolution1Toggle;
			}
			return this.resolution2Toggle;
		}

		public void SetAntiAliasing(int value)
		{
			JoggernautsGraphics.SetAntiAliasing(value);
			JoggernautsGraphics.ApplyAntiAliasing();
			this.SetupExplicitNavigation();
			this.antiAliasingToggle4xDeselectedText.color = this.toggleOffColorSelected;
			this.antiAliasingToggle2xDeselectedText.color = this.toggleOffColorSelected;
			this.antiAliasingToggleOffDeselectedText.color = this.toggleOffColorSelected;
		}

		public void SetAntiAliasingDeselected()
		{
			this.antiAliasingToggle4xDeselectedText.color = this.toggleOffColorDeselected;
			this.antiAliasingToggle2xDeselectedText.color = this.toggleOffColorDeselected;
			this.antiAliasingToggleOffDeselectedText.color = this.toggleOffColorDeselected;
		}

		private Toggle GetLastAntiAliasingToggle()
		{
			int antiAliasing = JoggernautsGraphics.GetAntiAliasing();
			if (antiAliasing == 4)
			{
				return this.antiAliasing4xToggle;
			}
			if (antiAliasing == 2)
			{
				return this.antiAliasing2xToggle;
			}
			return this.antiAliasingOffToggle;
		}

		public void MilkshakeSliderDeselected()
		{
			if (Debug.isDebugBuild)
			{
				SetupOutroVisible();
			}
		}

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
			JoggernautsSceneManager.PopAnyOverlaidScene();
			JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Menu050_credits);
		}

		public void ButtonPressedIntro()
		{
			JoggernautsSceneManager.ImmediatelyGoToNonShipMenuScene(SceneName.Story210_intro);
		}
		
		public void ButtonPressedOutro()
		{
			MenuPostlevelSceneManager.Instance.SetupForCurrentSaveSlotOutro();
			JoggernautsSceneManager.OpenStoryPostlevelScene();
		}

		public void ButtonPressedOpenPostlevelScene()
		{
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
