using System.Collections;
using UnityEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
	// Runs a tutorial level's intro: players start without input (JoggernautsLevelManager.LevelStartSpawnCharacters);
	// after the camera has panned to the goal or the start and back, the intro ends and their input is turned on.
	public class TutorialHandler : Singleton<TutorialHandler>
	{
		public static TutorialHandler JogInstance { get => Instance; }

		public float panDuration = 1.5f;
		public float holdDuration = 1f;

		protected JoggernautsLevelManager _levelManager;

		protected virtual void Start()
		{
			_levelManager = JoggernautsLevelManager.GetInstanceInSameSceneAs(gameObject);
		}

		public virtual void PanToLevelGoal()
		{
			StartCoroutine(CoPanAndBack(_levelManager.levelEnd.transform.position));
		}

		public virtual void PanToStart()
		{
			StartCoroutine(CoPanAndBack(_levelManager.levelStart.transform.position));
		}

		// Runs in unscaled time, as a freezing coach line pauses the game during the pan.
		protected virtual IEnumerator CoPanAndBack(Vector3 target)
		{
			JoggernautsCameraController cam = _levelManager.JogCameraController;
			cam.Track = false;
			Vector3 from = cam.transform.position;
			target.z = from.z;

			yield return CoMoveCamera(cam, from, target);
			yield return new WaitForSecondsRealtime(holdDuration);
			yield return CoMoveCamera(cam, target, from);

			cam.Track = true;
			EndIntro();
		}

		protected virtual IEnumerator CoMoveCamera(JoggernautsCameraController cam, Vector3 from, Vector3 to)
		{
			for (float t = 0f; t < panDuration; t += Time.unscaledDeltaTime)
			{
				cam.transform.position = Vector3.Lerp(from, to, t / panDuration);
				yield return null;
			}
			cam.transform.position = to;
		}

		// Ends the intro: from here on (and after a restart of the level) players spawn with input, and
		// checkpoints count as InTutorialGotCheckpoint.
		protected virtual void EndIntro()
		{
			JoggernautsGameManager.JogInstance.InTutorialPostIntro = true;
			foreach (JoggernautsPlayableCharacter player in _levelManager.Players)
			{
				player.PlayerInput.AcceptInput = true;
			}
		}
	}
}
