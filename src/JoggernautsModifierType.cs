/*
 * Defines modifier types with explicit values 0 to 3, checkpoint options, and speed steps listed
 * from Half to Double.
 */
using System;
using UnityEngine;

namespace DalviBex.Joggernauts
{
	public enum JoggernautsModifierType
	{
		Easier = 0,
		Normal = 1,
		Risky = 2,
		Zachmode = 3,
	}

	public enum JoggernautsModifierCheckpoints
	{
		Normal,
		Half,
		Double,
	}

	public enum JogModSpeedTypes
	{
		Half,
		ThreeQuarters,
		Normal,
		OneAndAHalf,
		Double,
	}
}
