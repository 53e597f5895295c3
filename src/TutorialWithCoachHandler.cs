using UnityEngine;

namespace DalviBex.Joggernauts
{
	// The tutorial handler of a level with the coach: a freezing coach line shows freezeSnapshotHack and
	// pauses the game; when that line pans, the pause is lifted here once the pan is over.
	public class TutorialWithCoachHandler : TutorialHandler
	{
		public GameObject freezeSnapshotHack;

		protected override void EndIntro()
		{
			freezeSnapshotHack.SetActive(false);
			JoggernautsGameManager.JogInstance.SetNonUserPause(PauseType.Coach, false);
			base.EndIntro();
		}
	}
}
