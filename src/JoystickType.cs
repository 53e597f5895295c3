/*
 * Lists controller kinds, with Keyboard as the default value and None last.
 */
using UnityEngine;

namespace DalviBex.Joggernauts 
{
	public enum JoystickType
	{
		Keyboard,
		ProOrPC,
		JoyConPair,
		JoyConSingle,
		JoyConAttached,
		None,
	}
}
