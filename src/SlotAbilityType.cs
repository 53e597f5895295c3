using UnityEngine;

namespace DalviBex.Joggernauts
{
	public enum SlotAbilityType
	{
		None,
		Shield, //has shield
		Jetpack, //has jetpack
		Magnet, //has magnetic crystal
	}
}
