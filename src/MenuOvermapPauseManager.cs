/*
 * Fills the overmap's pause panel with the matching control guide each time the panel is enabled,
 * and forwards its buttons to scene changes. OnEnable hides every color label and guide, then
 * works out the controller type of the player who owns the menu, defaulting to ProOrPC when there
 * is no such player. It then shows one guide for that type and team size, plus, in multiplayer, a
 * color label for the menu owner. The Trophy List, Modifiers and Options buttons first put
 * MenuOvermapManager into PausedSubmenu and then push an overlaid scene.
 */
using UnityEngine;
using MoreMountains.Tools;


namespace DalviBex.Joggernauts {
    public class MenuOvermapPauseManager : MonoBehaviour {
        public GameObject[] colorLabels;

        public GameObject joystickSingleJoyCon;
        public GameObject joystickDualSingleplayer;
        public GameObject joystickDualMultiplayer;
        public GameObject joystickProOrPCSingleplayer;
        public GameObject joystickProOrPCMultiplayer;
        public GameObject keyboardSingleplayer;
        public GameObject keyboardMultiplayer;
        
        protected void OnEnable() {
            JoggernautsTeam team = JoggernautsGameManager.JogInstance.GetTeamAtIndex(0);
            // Label 0 is shown only for a single-player team. Labels 1 to 6 are hidden, so
            // colorLabels needs at least seven entries, indexed below by the color's numeric
            // value.
            colorLabels[0].SetActive(team.IsSinglePlayer);
            for(int i = 1; i <= 6; ++i) {colorLabels[i].SetActive(false);}
            
            joystickSingleJoyCon.SetActive(false);
            joystickDualSingleplayer.SetActive(false);
            joystickDualMultiplayer.SetActive(false);
            joystickProOrPCSingleplayer.SetActive(false);
            joystickProOrPCMultiplayer.SetActive(false);
            keyboardSingleplayer.SetActive(false);
            keyboardMultiplayer.SetActive(false);

            JoystickType menuPlayerJoyType = JoystickType.ProOrPC; // This object defaults to the ProOrPC controls for developer error catching and for multiplayer menus
            if(JoggernautsJoystickManager.HasMenuRewired) {
                menuPlayerJoyType = JoggernautsJoystickManager.Instance.JoystickTypeForMenuPlayer();
                // In multiplayer the label shows the color of the member owning the menu, falling
                // back to member 0 if no member has that Rewired id. A WoL member uses its WoL
                // color, and a keyboard owner gets no color label.
                if(!team.IsSinglePlayer) {
                    JoggernautsTeamMember member = team.MemberWithRwPlayerId(JoggernautsJoystickManager.MenuRewiredPlayerId);
                    if(member == null) member = team.MemberAtIndex(0);
                    CharacterColor labelColor = member.color;
                    if(member.IsWoL()) labelColor = member.GetWoLColor();
                    if(menuPlayerJoyType != JoystickType.Keyboard)    colorLabels[(int)labelColor].SetActive(true);
                }
            }
            switch(menuPlayerJoyType) {
                case JoystickType.Keyboard:
                    
                    if(team.IsSinglePlayer) keyboardSingleplayer.SetActive(true);
                    else {
                        keyboardMultiplayer.SetActive(true);
                        // Clusters are found including inactive ones and matched to team slots 0
                        // to 3 by order, so at least four must exist. Each slot is shown and set
                        // up only for a keyboard member.
                        MenuPauseInstructionKeyboardMultiplayer[] keyClusters = keyboardMultiplayer.GetComponentsInChildren<MenuPauseInstructionKeyboardMultiplayer>(true);
                        for(int i = 0; i < 4; ++i) {
                            JoggernautsTeamMember teamMember = team.MemberAtIndex(i);
                            if(teamMember != null && teamMember.joystickType == JoystickType.Keyboard) {
                                keyClusters[i].SetupForMember(teamMember);
                                keyClusters[i].gameObject.SetActive(true);
                            }
                            else {
                                keyClusters[i].gameObject.SetActive(false);
                            }
                        }
                    }
                    break;
                case JoystickType.JoyConPair:
                // JoyConPair and JoyConAttached share the dual guides, chosen by team size.
                case JoystickType.JoyConAttached: if(team.IsSinglePlayer) joystickDualSingleplayer.SetActive(true); else joystickDualMultiplayer.SetActive(true); break;
                case JoystickType.JoyConSingle: joystickSingleJoyCon.SetActive(true); break; // Not plural - not a multiplayer guide (consistent with 4p: Two JoyCons Contorl Two Joggernauts).
                // Any other type, including the ProOrPC default, uses the ProOrPC guides.
                default: if(team.IsSinglePlayer) joystickProOrPCSingleplayer.SetActive(true); else joystickProOrPCMultiplayer.SetActive(true); break;
            }
        }
        
        
        // MARK: - UI Event Handling
        public void ButtonPressedContinue() {
            JoggernautsSceneManager.MenuWantsBack();
        }
        public void ButtonPressedTeamSetup() {
            JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Shared110_controllers);
        }
        public void ButtonPressedTrophyList() {
            // Entering PausedSubmenu hides the pause panel's children; popping the pushed scene
            // returns the overmap to Normal through OnPopOverlaid.
            MenuOvermapManager.Instance.ButtonPressedToOpenPauseSubmenu();
            JoggernautsSceneManager.PushOverlaidScene(SceneName.Menu060_trophies);
        }
        public void ButtonPressedModifiers() {
            MenuOvermapManager.Instance.ButtonPressedToOpenPauseSubmenu();
            JoggernautsSceneManager.PushOverlaidScene(SceneName.Shared130_modifiers);
        }
        public void ButtonPressedOptions() {
            MenuOvermapManager.Instance.ButtonPressedToOpenPauseSubmenu();
            JoggernautsSceneManager.PushOverlaidScene(SceneName.Menu040_options);
        }
        public void ButtonPressedExit() {
            JoggernautsSceneManager.TransitionToShipMenuScene(SceneName.Menu020_saveSelect);
        }
    }
}
