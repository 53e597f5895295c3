using UnityEngine;
using System;
using System.Collections.Generic;

using MoreMountains.Tools;
using MoreMountains.CorgiEngine;
namespace DalviBex.Joggernauts
{
	[Serializable]
	public class JoggernautsTeam 
	{
		public JoggernautsTeamMember[] teamMembers;

		public Boolean rightHandIsFront = true;

		public JoggernautsTeam()
		{
			IsSinglePlayer = true;

			teamMembers = new JoggernautsTeamMember[4];
			for(int i = 0; i < teamMembers.Length; ++i) {
				teamMembers[i] = new JoggernautsTeamMember();
			}
		}

		public Boolean IsSinglePlayer { get; protected set; }
		public Boolean IsMultiplayer { get { return !IsSinglePlayer; } }

		public JoggernautsTeam PlaySessionReferenceCopy { get; protected set; }
		public JoggernautsTeam LastFinalizedCopy { get; protected set; }

		// if the WoL characters are on the team at finalize/play-start time, this will record the uint color# they have on this team, else will be 0
		// this will NOT dynamically change during a level if WoL characters leave the team
		public uint WoLBoyPnum { get; protected set; }
		public uint WoLGirlPnum { get; protected set; }

		public void Copy(JoggernautsTeam teamToCopy)
		{
			rightHandIsFront = teamToCopy.rightHandIsFront;

			for(int i = 0; i < teamMembers.Length; ++i) {
				teamMembers[i].Copy(teamToCopy.teamMembers[i]);
			}

			IsSinglePlayer = teamToCopy.IsSinglePlayer;

			WoLBoyPnum = teamToCopy.WoLBoyPnum;
			WoLGirlPnum = teamToCopy.WoLGirlPnum;
		}

		public Boolean SingleAssignedJoystickSupportsSinglePlayerMode()
		{
			return CurrentNumberOfAssignedJoysticks() == 1 && teamMembers[0].AssignedJoystickCanSinglePlayer();
		}

		public Int32 ActiveMembersCount()
		{
			Int32 activeCount = 0;

			for(Int32 i = 0; i < teamMembers.Length; ++i) {
				if(teamMembers[i].active) {
					activeCount++;
				}
			}

			return activeCount;
		}

		public Int32 CurrentNumberOfAssignedJoysticks()
		{
			Int32 joysticksCount = 0;

			for(Int32 i = 0; i < teamMembers.Length; ++i) {
				if(teamMembers[i].HasAssignedJoystick()) {
					joysticksCount++;
				}
			}

			return joysticksCount;
		}

		public Int32 CurrentNumberOfKeyboardPlayers()
		{
			Int32 keyboardCount = 0;
			Int32 activeCount = ActiveMembersCount();

			for(Int32 i = 0; i < activeCount; ++i) {
				if(teamMembers[i].joystickType == JoystickType.Keyboard) {
					keyboardCount++;
				}
			}

			return keyboardCount;
		}

		public Boolean IsAttemptingSinglePlayer(JoggernautsTeamMember member)
		{
			// if there are 2 players already playing--including this guy--this player will not determine SP mode
			return CurrentNumberOfAssignedJoysticks() == 1 && member == MemberAtIndex(0);
		}

		public Int32[] KeyboardRwPlayersNotOnTeam()
		{
			List<Int32> rwIds = new List<Int32>();

			for(Int32 i = 0; i < 4; ++i) {
				if(RewiredPlayerIDToMemberIndex(i) == JoggernautsJoystickManager.unassignedIndex) {
					rwIds.Add(i);
				}
			}

			return rwIds.ToArray();
		}

		public CharacterColor FirstPlayerColorForSinglePlayer()
		{
			if(IsSinglePlayer) {
				return teamMembers[0].color;
			}
			return CharacterColor.None;
		}

		public CharacterColor NextAvailableColorAfter(CharacterColor color)
		{
			CharacterColor prospect = JoggernautsCharacterInfo.ColorAfterColor(color);

			for(Int32 i = 0; i < 4; ++i) {
				if(ColorAvailable(prospect) == true)
					return prospect;

				prospect = JoggernautsCharacterInfo.ColorAfterColor(prospect);
			}

			// should never really be a problem unless entire team selection process has glitched
			return CharacterColor.None;
		}

		CharacterColor FirstAvailableColor(CharacterColor[] colorsOrder)
		{
			foreach(CharacterColor color in colorsOrder) {
				if(ColorAvailable(color) == true){
					return color;
				}
			}

			// should never really be a problem unless entire team selection process has glitched
			return CharacterColor.None;
		}
			
		Boolean ColorAvailable(CharacterColor color)
		{
			for(Int32 i = 0; i < teamMembers.Length; ++i) {
				if(teamMembers[i].color == color) {
					return false;
				}
			}
			return true;
		}

		CharacterID FirstAvailableCharacter(CharacterID[] charactersOrder)
		{
			for(Int32 i = 0; i < charactersOrder.Length; ++i) {
				if(CharacterAvailable(charactersOrder[i]))
					return charactersOrder[i];
			}

			// should never really be a problem if maintaining as many available chars as colors
			return CharacterID.C_None;
		}

		public Boolean CharacterAvailable(CharacterID character)
		{
			for(Int32 i = 0; i < teamMembers.Length; ++i) {
				if(teamMembers[i].character == character) {
					return false;
				}
			}
			return true;
		}

		public void ResetCharacterIfFound(CharacterID character)
		{
			for(Int32 i = 0; i < teamMembers.Length; ++i) {
				if(teamMembers[i].character == character) {
					CharacterID availChar = FirstAvailableCharacter(JoggernautsCharacterInfo.DefaultTeamCharacters());
					MoveMemberToCharacter(i, availChar);
					SetMemberPrefab(i, PersistentPlayablePrefabs.Instance.PrefabForCharacterId(availChar));
					break;
				}
			}
		}
			
		public Int32 RewiredPlayerIDToMemberIndex(Int32 rwPlayerId)
		{
			for(Int32 i = 0; i < teamMembers.Length; ++i) {
				if(teamMembers[i].rewiredPlayerId == rwPlayerId)
					return i;
			}

			return JoggernautsJoystickManager.unassignedIndex;
		}

		public JoggernautsTeamMember MemberWithPnum(uint pnum)
		{
			for(Int32 i = 0; i < teamMembers.Length; ++i) {
				if((uint)teamMembers[i].color == pnum)
					return teamMembers[i];
			}

			return null;
		}

		public JoggernautsTeamMember MemberWithRwPlayerId(Int32 rwPlayerId)
		{
			Int32 memberIndex = RewiredPlayerIDToMemberIndex(rwPlayerId);
			if(memberIndex == JoggernautsJoystickManager.unassignedIndex)
				return null;

			return teamMembers[memberIndex];
		}

		public JoggernautsTeamMember MemberWithRwJoystickId(Int32 id)
		{
			for(Int32 i = 0; i < teamMembers.Length; ++i) {
				if(teamMembers[i].rewiredPlayerId != JoggernautsJoystickManager.unassignedIndex) {
					Rewired.Player rwPlayer = Rewired.ReInput.players.GetPlayer(teamMembers[i].rewiredPlayerId);
					for(Int32 j = 0; j < rwPlayer.controllers.joystickCount; ++j) {
						if(rwPlayer.controllers.Joysticks[j].id == id) {
							return teamMembers[i];
						}
					}
				}
			}

			return null;
		}

		public JoggernautsTeamMember MemberWithTeamSetupScreenOrder(Int32 order)
		{
			for(Int32 i = 0; i < teamMembers.Length; ++i) {
				if(teamMembers[i].teamSetupScreenOrder == order)
					return teamMembers[i];
			}

			return null;
		}

		public JoggernautsTeamMember MemberAtIndex(Int32 index)
		{
			if(index < 0 || index >= teamMembers.Length) {
				return null;
			}

			return teamMembers[index];
		}

		// get first unassigned joystick player's team index, or unassignedIndex if all player's devices are taken
		Int32 FirstUnassignedJoystickMemberIndex()
		{
			for(Int32 i = 0; i < teamMembers.Length; ++i) {
				if(!teamMembers[i].HasAssignedJoystick()) {
					return i;
				}
			}
			return JoggernautsJoystickManager.unassignedIndex;
		}

		// do not care about the order of these
		protected CharacterColor[] ActiveTeamColors()
		{
			Int32 count = ActiveMembersCount();
			CharacterColor[] colors = new CharacterColor[count];

			for(Int32 i = 0; i < count; ++i) {
				colors[i] = teamMembers[i].color;
			}

			return colors;
		}

		protected CharacterColor[] GetOrderedColors()
		{
			// start this order with the unused colors in default order
			CharacterColor[] orderedColors = JoggernautsCharacterInfo.DefaultTeamColors();
			// leave room for all team members
			CharacterColor[] allPlayerOrderedColors = new CharacterColor[orderedColors.Length];

			Int32 memberCount = ActiveMembersCount();
			Int32 nonInactiveCount = memberCount;

			// 1) fill in preferences for active team members, if they have them
			for(Int32 i = 0; i < memberCount; ++i) {
				allPlayerOrderedColors[i] = teamMembers[i].color;

				if(allPlayerOrderedColors[i] == CharacterColor.None) {
					nonInactiveCount--;
				}
			}

			// 2) fill in unused colors in default order
			Int32 defaultOrderIndex = 0;
			for(Int32 i = nonInactiveCount; i < allPlayerOrderedColors.Length; ++i) {
				for(Int32 j = defaultOrderIndex; j < orderedColors.Length; ++j) {
					defaultOrderIndex = j + 1;
					if(ColorAvailable(orderedColors[j])) {
						allPlayerOrderedColors[i] = orderedColors[j];
						break;
					}
				}
			}

			return allPlayerOrderedColors;
		}
		
		// do not care about the order of these
		protected CharacterID[] ActiveTeamCharacters()
		{
			Int32 count = ActiveMembersCount();
			CharacterID[] chars = new CharacterID[count];

			for(Int32 i = 0; i < count; ++i) {
				chars[i] = teamMembers[i].character;
			}

			return chars;
		}

		protected CharacterID[] GetOrderedCharacters()
		{
			// start this order with the unused characters in default order
			CharacterID[] orderedChars = JoggernautsCharacterInfo.DefaultTeamCharacters();
			// leave room for all team members if in multiplayer
			CharacterID[] allPlayerOrderedChars = new CharacterID[orderedChars.Length];

			Int32 memberCount = IsSinglePlayer ? 1 : ActiveMembersCount();
			Int32 nonInactiveCount = memberCount;

			// 1) fill in preferences for active team members, if they have them
			for(Int32 i = 0; i < memberCount; ++i) {
				allPlayerOrderedChars[i] = teamMembers[i].character;

				if(allPlayerOrderedChars[i] == CharacterID.C_None) {
					nonInactiveCount--;
				}
			}

			// 2) fill in unused characters in default order
			Int32 defaultOrderIndex = 0;
			for(Int32 i = nonInactiveCount; i < allPlayerOrderedChars.Length; ++i) {
				for(Int32 j = defaultOrderIndex; j < orderedChars.Length; ++j) {
					defaultOrderIndex = j + 1;
					if(CharacterAvailable(orderedChars[j])) {
						allPlayerOrderedChars[i] = orderedChars[j];
						break;
					}
				}
			}

			return allPlayerOrderedChars;
		}

		/// <summary>
		/// A joystick has been added, a player discovered it, and now it's time to make a new active team member
		/// for it and assign its color and character via this policy method
		/// </summary>
		/// <param name="rwPlayerId">Rewired player id of the player who found the joystick.</param>
		/// <param name="type">Joystick type.</param>
		/// <param name="rewiredPlayerInputName">Rewired player input name, which in our case is the same as player name.</param>
		public Int32 AddMemberForJoystick(Int32 rwPlayerId, JoystickType type, string rewiredPlayerInputName)
		{
			// 1) locate a new team member for the joystick
			Int32 memberIndex = FirstUnassignedJoystickMemberIndex();

			if(memberIndex != JoggernautsJoystickManager.unassignedIndex) {
				JoggernautsTeamMember member = teamMembers[memberIndex];

				// 2) assign the found joystick details to the team member
				member.active = true;
				member.rewiredPlayerId = rwPlayerId;
				member.rewiredPlayerInputName = rewiredPlayerInputName;
				member.joystickType = type;
				member.color = CharacterColor.None;

				// the second single-player member shares the first member's character
				Boolean singlePlayer = !member.HasAssignedJoystick() && memberIndex == 1;

				// fill earlier team member positions with default ordering, or any preferences for them if set
				CharacterColor[] orderedColors = null;
				CharacterID[] orderedChars = null;
				JoggernautsTeamMember playReferenceMember = null;
				if(PlaySessionReferenceCopy != null && LastFinalizedCopy != null) {
					if(!singlePlayer) {
						playReferenceMember = LastFinalizedCopy.MemberWithRwPlayerId(member.rewiredPlayerId);

						if(playReferenceMember == null) {
							playReferenceMember = PlaySessionReferenceCopy.MemberWithRwPlayerId(member.rewiredPlayerId);
						}
					}

					orderedColors = PlaySessionReferenceCopy.GetOrderedColors();
					orderedChars = PlaySessionReferenceCopy.GetOrderedCharacters();
				} else {
					orderedColors = JoggernautsCharacterInfo.DefaultTeamColors();
					orderedChars = JoggernautsCharacterInfo.DefaultTeamCharacters();
				}

				// player's play reference member will have been modified if it was in the last finalized copy
				if(playReferenceMember != null && ColorAvailable(playReferenceMember.color)) {
					member.color = playReferenceMember.color;
				} else {
					member.color = FirstAvailableColor(orderedColors);
				}

				if(singlePlayer) {
					member.character = teamMembers[0].character;
				} else if(playReferenceMember != null && CharacterAvailable(playReferenceMember.character)) { 
					member.character = playReferenceMember.character;
				} else {
					member.character = FirstAvailableCharacter(orderedChars);
				}

				member.characterPrefab = PersistentPlayablePrefabs.Instance.PrefabForCharacterId(member.character);

				teamMembers[memberIndex] = member;
			}

			return memberIndex;
		}

		public void DeactivateJoystickAtMemberIndex(Int32 index)
		{
			if(PlaySessionReferenceCopy != null && teamMembers[index].IsWoL()) {
				PlaySessionReferenceCopy.ResetCharacterIfFound(teamMembers[index].character);
			}

			// reset the member
			teamMembers[index].Reset();

			for(Int32 i = index + 1; i < teamMembers.Length; ++i) {
				if(teamMembers[i].active) {
					// fill the position before with this member's info
					teamMembers[i - 1].Copy(teamMembers[i]);

					teamMembers[i].Reset();
				}
			}

			// if the new first member has no joystick, drop it as well
			if(index == 0 && teamMembers[0].active && !teamMembers[0].HasAssignedJoystick()) {
				DeactivateJoystickAtMemberIndex(0);
			}
		}

		/// <summary>
		/// checks that every active member's assigned joystick is connected, and that a single-player team's
		/// device supports single-player
		/// </summary>
		/// <returns><c>true</c>, when all connected, <c>false</c> otherwise.</returns>
		public virtual Boolean AssertJoysticks()
		{
			for(Int32 i = ActiveMembersCount() - 1; i >= 0; --i) {
				if(teamMembers[i].HasAssignedJoystick() && !teamMembers[i].AssignedJoystickIsConnected()) {
					return false;
				}
			}

			// check for an unsupportive assigned SP device
			if(IsSinglePlayer && !teamMembers[0].AssignedJoystickCanSinglePlayer()) {
				return false;
			}

			return true;
		}

		public virtual void DeactivateMembersWithDroppedJoysticks()
		{
			while(DropOneDisconnected()) {}
		}

		protected virtual Boolean DropOneDisconnected()
		{
			Int32 activeCount = ActiveMembersCount();
			for(Int32 i = 0; i < activeCount; ++i) {
				if(teamMembers[i].HasAssignedJoystick() && !teamMembers[i].AssignedJoystickIsConnected()) {
					DeactivateJoystickAtMemberIndex(i);

					// drop only one member at a time; caller will try us again until we return false
					return true;
				}
			}

			return false;
		}

		// settles single- or multiplayer mode from the assigned joysticks and remembers the resulting team
		public void FinalizeJoystickMemberAssignments(bool inLevel = false)
		{
			if(CurrentNumberOfAssignedJoysticks() == 1) {
				IsSinglePlayer = true;

				// add a second member for the single device for singleplayer
				AddMemberForJoystick(JoggernautsJoystickManager.unassignedIndex, teamMembers[0].joystickType, teamMembers[0].rewiredPlayerInputName);
				if(inLevel && LastFinalizedCopy != null) {
					// use our last finalize character preferences and correct our playable character with the right prefab
					if(teamMembers[0].character != LastFinalizedCopy.teamMembers[0].character 
						&& teamMembers[1].character != LastFinalizedCopy.teamMembers[1].character)
					{
						// both sp members in sp will have the same character
						teamMembers[0].character = LastFinalizedCopy.teamMembers[0].character;
						teamMembers[0].characterPrefab = PersistentPlayablePrefabs.Instance.PrefabForCharacterId(teamMembers[0].character);

						teamMembers[1].character = LastFinalizedCopy.teamMembers[0].character;
						teamMembers[1].characterPrefab = PersistentPlayablePrefabs.Instance.PrefabForCharacterId(teamMembers[1].character);
					}

					// the second member gets the other WoL character
					if(teamMembers[1].IsWoL()) {
						Int32 otherBro = LastFinalizedCopy.teamMembers[0].IsWoL() ? 1 : 0; 
						teamMembers[1].character = LastFinalizedCopy.teamMembers[otherBro].character;
						teamMembers[1].characterPrefab = PersistentPlayablePrefabs.Instance.PrefabForCharacterId(LastFinalizedCopy.teamMembers[otherBro].character);
					}
				}
			} else {
				IsSinglePlayer = false;

				// deactivate members without an assigned joystick
				for(Int32 i = 0; i < teamMembers.Length; ++i) {
					if(!teamMembers[i].HasAssignedJoystick()) {
						teamMembers[i].Reset();
					}
				}
			}

			RefreshWoLChars();

			// record the finalized team
			RememberThisTeam();
		}
			
		protected void FindWoLChar(JoggernautsTeamMember member)
		{
			// record the color of a WoL character on the team
			if(member.character == CharacterID.C_WoLBoy) {
				WoLBoyPnum = (uint)member.color;
			} else if(member.character == CharacterID.C_WoLGirl) {
				WoLGirlPnum = (uint)member.color;
			}
		}

		public void RefreshWoLChars()
		{
			WoLBoyPnum = 0;
			WoLGirlPnum = 0;

			for(Int32 i = 0; i < ActiveMembersCount(); ++i) {
				FindWoLChar(teamMembers[i]);
			}
		}

		// copies the whole team as the last finalized copy, and optionally as the play session reference copy
		public void RememberThisTeam(Boolean isPlayReferenceCopy = false)
		{
			LastFinalizedCopy = new JoggernautsTeam();
			LastFinalizedCopy.Copy(this);

			if(isPlayReferenceCopy) {
				PlaySessionReferenceCopy = new JoggernautsTeam();
				PlaySessionReferenceCopy.Copy(this);
			}
		}

		/// <summary>
		/// move a member to a character - this will not enforce uniqueness
		/// </summary>
		/// <param name="teamMemberIndex">Team member index.</param>
		/// <param name="newCharacter">New character.</param>
		public void MoveMemberToCharacter(Int32 teamMemberIndex, CharacterID newCharacter)
		{
			teamMembers[teamMemberIndex].character = newCharacter;
			FindWoLChar(teamMembers[teamMemberIndex]);
		}

		public void MoveMemberToColor(Int32 teamMemberIndex, CharacterColor newColor)
		{
			teamMembers[teamMemberIndex].color = newColor;
			FindWoLChar(teamMembers[teamMemberIndex]);
		}

		public void SetMemberPrefab(Int32 teamMemberIndex, JoggernautsPlayableCharacter playableCharacterPrefab)
		{
			teamMembers[teamMemberIndex].characterPrefab = playableCharacterPrefab;
		}
	}
}
