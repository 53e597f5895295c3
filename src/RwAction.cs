/*
 * Holds the Rewired action IDs as int constants. Each is tagged with a category and friendly name
 * through Rewired's ActionIdFieldInfo attribute. Declaration order does not follow the numbers:
 * Default takes 0 to 3, Menu takes 4 to 8 and 19 to 22, Replay takes 9 to 11 and SinglePlayer
 * takes 12 to 17.
 */
using System;
using UnityEngine;
using Rewired;

namespace DalviBex.Joggernauts
{
	public static class RwAction
	{
		/// <summary>
		/// Each value has to match the action ID in the Rewired input configuration. If they
		/// differ, input reads through this constant fetch a different action.
		/// </summary>
		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Duck Crouch")]
		public const int Duck = 0;

		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Jump")]
		public const int Jump = 1;

		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Switch to Front")]
		public const int Switch = 2;

		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Pause")]
		public const int Pause = 3;

		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Horizontal Menu Movement")]
		public const int UIHorizontal = 4;

		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Vertical Menu Movement")]
		public const int UIVertical = 5;

		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Start")]
		public const int Start = 6;

		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Menu Submit")]
		public const int UISubmit = 7;

		/// <summary>
		/// UIAction2 and UIAction3 are 19 and 20 because 9 to 17 are already taken by the Replay
		/// and SinglePlayer actions below.
		/// </summary>
		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Menu Action 2")]
		public const int UIAction2 = 19;

		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Menu Action 3")]
		public const int UIAction3 = 20;

		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Menu Back Cancel")]
		public const int UICancel = 8;

		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Left Bumper")]
		public const int LeftBumper = 21;

		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Menu", friendlyName = "Right Bumper")]
		public const int RightBumper = 22;

		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Replay", friendlyName = "ReplayJump")]
		public const int ReplayJump = 10;

		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Replay", friendlyName = "ReplaySwitch")]
		public const int ReplaySwitch = 11;

		/// <summary>
		/// ReplayDuck is 9, below ReplayJump at 10 and ReplaySwitch at 11, even though it is
		/// declared last.
		/// </summary>
		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Replay", friendlyName = "ReplayDuck")]
		public const int ReplayDuck = 9;

		/// <summary>
		/// The left and right sets each repeat the duck, jump and switch of Default 0 to 2. The
		/// left set takes 12 to 14 and the right set takes 15 to 17.
		/// </summary>
		[Rewired.Dev.ActionIdFieldInfo(categoryName = "SinglePlayer", friendlyName = "Duck (L)")]
		public const int LeftDuck = 12;

		[Rewired.Dev.ActionIdFieldInfo(categoryName = "SinglePlayer", friendlyName = "Jump (L)")]
		public const int LeftJump = 13;

		[Rewired.Dev.ActionIdFieldInfo(categoryName = "SinglePlayer", friendlyName = "Switch (L)")]
		public const int LeftSwitch = 14;

		[Rewired.Dev.ActionIdFieldInfo(categoryName = "SinglePlayer", friendlyName = "Duck (R)")]
		public const int RightDuck = 15;

		[Rewired.Dev.ActionIdFieldInfo(categoryName = "SinglePlayer", friendlyName = "Jump (R)")]
		public const int RightJump = 16;

		[Rewired.Dev.ActionIdFieldInfo(categoryName = "SinglePlayer", friendlyName = "Switch (R)")]
		public const int RightSwitch = 17;
	}
}
