/*
 * Holds the state of one team slot and answers questions about it by comparing fields against the
 * JoggernautsJoystickManager.unassignedIndex sentinel. A new instance starts cleared through
 * Reset, and Copy overwrites every field from another slot. The controller checks combine the
 * stored joystick type with a live Rewired lookup of the player's joysticks. The colour helper
 * swaps in a fixed colour for the two WoL characters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rewired;

namespace DalviBex.Joggernauts
{
  [Serializable]
  public class JoggernautsTeamMember
  {
    // if false, we should refer to this object as an "empty" spot on the team.
    public bool active;

    // the order of the person in the team setup screen
    public int teamSetupScreenOrder;

    // player's Rewired Id, only valid when Active is true
    public int rewiredPlayerId;

    // name of the Rewired Player's input, only valid when Active is true
    public string rewiredPlayerInputName;

    // the type of joystick assigned to the player
    public JoystickType joystickType;

    // the "character" selected during team setup
    public CharacterID character;

    // the color of the character to use
    public CharacterColor color;

    // the prefab associated with the player character we're using
    public JoggernautsPlayableCharacter characterPrefab;

    // the player's unlocked hat tech
    public int hatTech;

    /** Constructor */
    public JoggernautsTeamMember()
    {
      // Calling Reset here puts both ids at the sentinel, so HasAssignedJoystick and
      // HasTeamSetupScreenOrder report false until real values are set.
      Reset();
    }

    /** DATA */
    public void Reset()
    {
      active = false;
      teamSetupScreenOrder = JoggernautsJoystickManager.unassignedIndex;
      rewiredPlayerId = JoggernautsJoystickManager.unassignedIndex;
      rewiredPlayerInputName = string.Empty;
      joystickType = JoystickType.None;
      character = CharacterID.C_None;
      color = CharacterColor.None;
      characterPrefab = null;
      hatTech = 0;
    }

    public void Copy(JoggernautsTeamMember memberToCopy)
    {
      active = memberToCopy.active;
      teamSetupScreenOrder = memberToCopy.teamSetupScreenOrder;
      rewiredPlayerId = memberToCopy.rewiredPlayerId;
      rewiredPlayerInputName = memberToCopy.rewiredPlayerInputName;
      joystickType = memberToCopy.joystickType;
      character = memberToCopy.character;
      color = memberToCopy.color;
      // This copies the prefab reference, so both slots then point at the same prefab object.
      characterPrefab = memberToCopy.characterPrefab;
      hatTech = memberToCopy.hatTech;
    }

    /** HELPERS */
    public bool IsMenuPlayer()
    {
      // HasAssignedJoystick is checked first, so an unassigned slot never counts as the menu
      // player.
      return HasAssignedJoystick() && rewiredPlayerId == JoggernautsJoystickManager.MenuRewiredPlayerId;
    }

    public bool HasAssignedJoystick()
    {
      return rewiredPlayerId != JoggernautsJoystickManager.unassignedIndex;
    }

    public bool AssignedJoystickIsConnected()
    {
      // A keyboard counts as connected without asking Rewired.
      if (joystickType == JoystickType.Keyboard)
        return true;

      // For other types, the slot is connected only while its Rewired player holds at least one
      // joystick.
      Player player = ReInput.players.GetPlayer(rewiredPlayerId);
      return player.controllers.joystickCount != 0;
    }

	public bool AssignedJoystickCanSinglePlayer() {
		// Only a single Joy-Con is refused; every other type, None included, passes.
		return (joystickType != JoystickType.JoyConSingle);
	}

    public bool HasTeamSetupScreenOrder()
    {
      return teamSetupScreenOrder != JoggernautsJoystickManager.unassignedIndex;
    }

    // NOTE that the index returned will range from 0-12 (an id of 12 wraps to zero),
    // and defaults to unassignedIndex.
    public int PlayerIndicatorDotsIndex()
    {
      if (rewiredPlayerId == JoggernautsJoystickManager.unassignedIndex)
        return JoggernautsJoystickManager.unassignedIndex;

      // Example: id 0 gives dot 1, id 11 gives dot 12, and id 12 gives 13, which wraps to 0.
      int dotsIndex = rewiredPlayerId + 1;
      if (dotsIndex == 13)
        dotsIndex = 0;

      return dotsIndex;
    }

    public bool IsWoL()
    {
      return character == CharacterID.C_WoLBoy || character == CharacterID.C_WoLGirl;
    }

    public CharacterColor GetWoLColor()
    {
      // Both WoL characters ignore the chosen color and get fixed ones; any other character
      // returns the stored color.
      if (character == CharacterID.C_WoLBoy)
        return CharacterColor.White;
      else if (character == CharacterID.C_WoLGirl)
        return CharacterColor.Black;
      return color;
    }
  }
}
