/*
 * Lists the Pindicator states, Add through NoSwap, with Add as the default value.
 */
using TMPro;
using UnityEngine;

namespace DalviBex.Joggernauts 
{
	public enum PindicatorType
	{
		Add,
		Join,
		Back,
		Swap,
		Dead,
		NoSwap,
	}
}
