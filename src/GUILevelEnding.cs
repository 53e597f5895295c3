/*
 * Shows the end-of-level panel: it fades the HUD out, works out which trophies and which ending to
 * show from the team session and the saved level data, then fades the panel in. Trophy slots are
 * found by child name under one of two trophy groups. Each slot gets the collected art if it was
 * won this run or before, and is dimmed when it was won only before. The ending that is picked
 * enables one status object and plays one FMOD one-shot event from the given source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.Tools;
using TMPro;

namespace DalviBex.Joggernauts
{
	public class GUILevelEnding : MonoBehaviour
	{
		public CanvasGroup levelEndingGroup;

		public TextMeshProUGUI levelTitle;

		public GameObject statusNormalEnd;
		public GameObject statusBothGoldEnd;
		public GameObject statusBothSecretEnd;
		public GameObject statusFirstTryEnd;
		public GameObject statusBothGoldAndFirstTryEnd;
		public GameObject statusImpossibleEnd;

		public GameObject goldTrophies;
		public GameObject goldAndSecretTrophies;

		public Sprite goldASprite;
		public Sprite goldBSprite;
		public Sprite secretASprite;
		public Sprite secretBSprite;

		public float fadeInDuration = 1.0f;
		public float fadeOutDuration = 0.5f;

		protected JoggernautsGUIManager _guiManager;

		protected virtual void Awake()
		{
			_guiManager = GetComponent<JoggernautsGUIManager>();
		}

		public virtual void ShowLevelEndingGUI(ShowLevelEnd fmodSource)
		{
			// The HUD fades over half the panel's fade-in time, so with the default 1.0 s it is
			// gone after 0.5 s, while the panel is still appearing.
			_guiManager.FadeOutHUD(fadeInDuration * 0.5f);

			DetermineEnding(fmodSource);

			levelEndingGroup.gameObject.SetActive(true);
			StartCoroutine(UpdateAfterTextLocalization());
			StartCoroutine(MMFade.FadeCanvasGroup(levelEndingGroup, fadeInDuration, 1.0f));
		}

		public virtual void FadeOutLevelEndingGUI()
		{
			StartCoroutine(MMFade.FadeCanvasGroup(levelEndingGroup, fadeOutDuration, 0.0f));
		}

		protected virtual void DetermineEnding(ShowLevelEnd fmodSource)
		{
			// All four stay false in team-versus-team play or when there is no save record, so
			// only trophies won this run show as collected.
			Boolean alreadyGotGoldA = false;
			Boolean alreadyGotGoldB = false;
			Boolean alreadyGotSecretA = false;
			Boolean alreadyGotSecretB = false;

			// Defaults to showing trophies; only a save record whose level is not a trophy story
			// level hides both trophy groups.
			Boolean levelHasTrophiesForCurrentStory = true;

			if(!JoggernautsGameManager.JogInstance.InTeamVersusTeam) {
				JoggernautsLevelSaveData saveData = MenuPersistentData.Instance.GetCurrentLevelSaveData();

				if(saveData != null) {
					alreadyGotGoldA = saveData.didCompleteWithGoldTrophy1;
					alreadyGotGoldB = saveData.didCompleteWithGoldTrophy2;

					alreadyGotSecretA = saveData.didCompleteWithSecretTrophy1;
					alreadyGotSecretB = saveData.didCompleteWithSecretTrophy2;

					Level level = JoggernautsStoryInfo.LevelLookup[saveData.identifier];
					levelHasTrophiesForCurrentStory = level.trophyStoryLevel;
				}
			}

			TeamPlaySession currentSession = _guiManager.LevelManager.TeamSession;

			if(!levelHasTrophiesForCurrentStory) {
				goldTrophies.SetActive(false);
				goldAndSecretTrophies.SetActive(false);
			} else if(MenuPersistentData.Instance.CurrentSaveHasUnlockedSecretTrophies()) {
				goldTrophies.SetActive(false);
				goldAndSecretTrophies.SetActive(true);

				// These child names must match the trophy group's children, since GetComponent on
				// a missing child fails.
				Image goldA = goldAndSecretTrophies.transform.Find("GoldA-Empty").GetComponent<Image>();
				Image goldB = goldAndSecretTrophies.transform.Find("GoldB-Empty").GetComponent<Image>();
				Image secretA = goldAndSecretTrophies.transform.Find("SecretA-Empty").GetComponent<Image>();
				Image secretB = goldAndSecretTrophies.transform.Find("SecretB-Empty").GetComponent<Image>();

				SetTrophy(goldA, currentSession.goldTrophyA, alreadyGotGoldA, goldASprite);
				SetTrophy(goldB, currentSession.goldTrophyB, alreadyGotGoldB, goldBSprite);
				SetTrophy(secretA, currentSession.secretTrophyA, alreadyGotSecretA, secretASprite);
				SetTrophy(secretB, currentSession.secretTrophyB, alreadyGotSecretB, secretBSprite);
			} else {
				goldTrophies.SetActive(true);
				goldAndSecretTrophies.SetActive(false);

				Image goldA = goldTrophies.transform.Find("GoldA-Empty").GetComponent<Image>();
				Image goldB = goldTrophies.transform.Find("GoldB-Empty").GetComponent<Image>();

				SetTrophy(goldA, currentSession.goldTrophyA, alreadyGotGoldA, goldASprite);
				SetTrophy(goldB,currentSession.goldTrophyB, alreadyGotGoldB, goldBSprite);
			}

			Boolean gotNormal, gotSecret, gotFitSession;
			// Both trophies of a pair must come from this run; trophies from earlier saves do not
			// count toward an ending.
			gotNormal = currentSession.goldTrophyA && currentSession.goldTrophyB;
			gotSecret = currentSession.secretTrophyA && currentSession.secretTrophyB;
			gotFitSession = false;

			if(gotNormal || gotSecret || gotFitSession) {
				statusNormalEnd.SetActive(false);
			}

			// check all conditions in case multiple endings are applicable!
			if(gotSecret && gotFitSession || gotNormal && gotSecret) {
				PlayEventIfNotNull(fmodSource.impossibleEndingEvent);
				statusImpossibleEnd.SetActive(true);
			} else if(gotSecret) {
				PlayEventIfNotNull(fmodSource.bothSecretEndingEvent);
				statusBothSecretEnd.SetActive(true);
			} else if(gotNormal && gotFitSession) {
				PlayEventIfNotNull(fmodSource.bothGoldAndFirstTryEndingEvent);
				statusBothGoldAndFirstTryEnd.SetActive(true);
			} else if(gotNormal) {
				PlayEventIfNotNull(fmodSource.bothGoldEndingEvent);
				statusBothGoldEnd.SetActive(true);
			} else if(gotFitSession) {
				PlayEventIfNotNull(fmodSource.firstTryEndingEvent);
				statusFirstTryEnd.SetActive(true);
			} else {
				// The plain ending only plays its event and enables no status object;
				// statusNormalEnd is left as the panel has it.
				PlayEventIfNotNull(fmodSource.normalEndingEvent);
			}
		}

		protected virtual void PlayEventIfNotNull(string fmodEvent)
		{
			// A null or empty event path is skipped, so an ending with no event assigned stays
			// silent.
			if(!String.IsNullOrEmpty(fmodEvent)) {
				FMODUnity.RuntimeManager.PlayOneShot(fmodEvent, transform.position);
			}
		}

		protected virtual void SetTrophy (Image slot, Boolean collectedThisRun, Boolean collectedPreviously, Sprite collectedImage)
		{
			// show the collected trophy art, enlarged
			if(collectedThisRun || collectedPreviously) {
				slot.sprite = collectedImage;

				slot.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
			}

			// dim trophies collected only on an earlier run
			if(!collectedThisRun && collectedPreviously) {
				Color slotColor = slot.color;
				// Only alpha changes, to 0.4; a trophy won this run keeps its alpha even if it was
				// also won before.
				slotColor.a = 0.4f;
				slot.color = slotColor;
			}
		}

		// replaces the "{{lev_num}}" placeholder in the title with the current level's abbreviation once the text is set
		protected virtual IEnumerator UpdateAfterTextLocalization()
		{
			yield return new WaitForEndOfFrame();

			// If the title has no placeholder, Replace leaves it unchanged.
			levelTitle.text = levelTitle.text.Replace("{{lev_num}}", MenuPersistentData.Instance.GetCurrentLevel().displayAbbr);

			yield return null;
		}
	}
}
