/*
 * Tints a selector frame and shows the name label that matches a character colour.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MoreMountains.Tools;
namespace DalviBex.Joggernauts
{
	public class MenuCharacterSelecter : MonoBehaviour
	{
		public Image frame;
		public Image dots;
		public Color[] selectorColors;
		public GameObject[] colorNames;

		public void SetupForColor(CharacterColor color)
		{
			// Colour values are offset by one: colour value 1 uses selectorColors[0] and
			// colorNames[0].
			frame.color = selectorColors[((int)color) - 1];

			for (int i = 0; i < colorNames.Length; i++)
			{
				colorNames[i].SetActive(i == ((int)color) - 1);
			}
		}
	}
}
