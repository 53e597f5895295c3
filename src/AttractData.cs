/*
 * Holds a serializable record whose b field picks between GetButton and GetButtonDown reads.
 */
using System;
using UnityEngine;

namespace DalviBex.Joggernauts
{
	public enum AttractButtonType
	{
		GetButton,
		GetButtonDown,
	}

	[Serializable]
	public struct AttractData
	{
		public int t;
		public int r;
		public int a;
		public AttractButtonType b;
		public int s;
	}
}
