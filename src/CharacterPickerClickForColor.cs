/*
 * Forwards a mouse click on this object's collider to the character menu, passing memberIndex.
 */
using UnityEngine;
using TMPro;
using MoreMountains.Tools;
namespace DalviBex.Joggernauts
{
	public class CharacterPickerClickForColor : MonoBehaviour
	{
		public int memberIndex;

		void OnMouseDown()
		{
			MenuCharactersManager.Instance.TeamMemberOnClick(memberIndex);
		}
	}
}
