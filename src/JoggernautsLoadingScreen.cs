/*
 * Shows a loading screen while JoggernautsSceneManager.SceneToLoad loads in the background. Start
 * shows the repaired ship sprite when the current save has all ship parts, then starts
 * LoadAsynchronously. That coroutine first waits for any StartupLoader, then loads the scene with
 * activation held back and feeds the progress bar target. Once the bar fills, it waits a delay,
 * fades to black and lets the scene activate. Update eases the bar's fill toward the target each
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Tools;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace DalviBex.Joggernauts
{	
	public class JoggernautsLoadingScreen : MonoBehaviour 
	{
		public Text LoadingText;
        public CanvasGroup LoadingProgressBar;
        public CanvasGroup LoadingAnimation;
        public CanvasGroup LoadingCompleteAnimation;
        public Image Fader;
        public Image ShipImage;
        public Sprite FixedShip;
        protected AsyncOperation _asyncOperation;
        protected float _fillTarget;
        protected string _loadingTextValue;
        protected float _fadeDuration = 0.5f;

        [Header("Time")]
        public float ProgressBarSpeed = 2f;
        public float ExitFadeDuration = 0.2f;
        public float LoadCompleteDelay = 0.5f;
       

		protected virtual void Start()
		{
			// The original text is saved so that LoadingSetup can restore it.
			_loadingTextValue = LoadingText.text;
            if (MenuPersistentData.Instance.CurrentSaveHasAllShipParts())
            {
                ShipImage.sprite = FixedShip;
            }
            if (JoggernautsSceneManager.SceneToLoad != string.Empty)
            {
                StartCoroutine(LoadAsynchronously());
            }
		}
		protected virtual void Update()
		{
            // The fill moves toward _fillTarget by at most ProgressBarSpeed per second; with a
            // speed of 2, going from empty to full takes at least half a second.
            LoadingProgressBar.GetComponent<Image>().fillAmount
                = MMMaths.Approach(LoadingProgressBar.GetComponent<Image>().fillAmount,
                    _fillTarget, Time.deltaTime * ProgressBarSpeed);
		}
        protected virtual IEnumerator LoadAsynchronously()
        {
            LoadingSetup();

            // At boot the game's own bundles are read before the first scene.
            StartupLoader startupLoader = FindObjectOfType<StartupLoader>();
            if (startupLoader != null)
            {
                startupLoader.LoadGameAsync();
                while (!startupLoader.IsGameLoaded())
                {
                    yield return null;
                }
                startupLoader.Finished = true;
            }

            _asyncOperation = SceneManager.LoadSceneAsync(JoggernautsSceneManager.SceneToLoad);
            // With activation disabled, Unity holds the load's progress at 0.9 until activation is
            // allowed, which is why the loop below waits for 0.9 rather than 1.
            _asyncOperation.allowSceneActivation = false;

            while (_asyncOperation.progress < 0.9f)
            {
                // A floor of 0.01 keeps a sliver of the bar visible from the start.
                _fillTarget = Mathf.Max(0.01f, _asyncOperation.progress);
                yield return null;
            }
            _fillTarget = 1f;
            // Waits until Update's easing has brought the fill exactly to 1 before showing
            // completion.
            while (LoadingProgressBar.GetComponent<Image>().fillAmount != _fillTarget)
            {
                yield return null;
            }

            LoadingComplete();
            yield return new WaitForSeconds(LoadCompleteDelay);

            // For level scenes, the game manager is prepared before the fade and activation.
            if (JoggernautsSceneManager.SceneToLoadIsLevel)
            {
                JoggernautsGameManager.JogInstance.BeforeEnterLevel();
            }
            Fade(true, ExitFadeDuration);
            yield return new WaitForSeconds(ExitFadeDuration);
            // Activation is allowed only after the fade has had ExitFadeDuration to finish.
            _asyncOperation.allowSceneActivation = true;
        }
        protected virtual void LoadingSetup()
        {
            Fader.gameObject.SetActive(true);
            // The fader starts as fully transparent black so that Fade(true, ...) can fade it in.
            Fader.GetComponent<Image>().color = new Color(0, 0, 0, 0);
            if (LoadingCompleteAnimation)
            {
                LoadingCompleteAnimation.alpha = 0;
            }
            LoadingProgressBar.GetComponent<Image>().fillAmount = 0;
            LoadingText.text = _loadingTextValue;
        }
        protected virtual void LoadingComplete()
        {
            StartCoroutine(MMFade.FadeCanvasGroup(LoadingProgressBar, .1f, 0f));
            if (LoadingAnimation)
            {
                StartCoroutine(MMFade.FadeCanvasGroup(LoadingAnimation, .1f, 0f));
            }
            if (LoadingCompleteAnimation)
            {
                LoadingCompleteAnimation.gameObject.SetActive(true);
                StartCoroutine(MMFade.FadeCanvasGroup(LoadingCompleteAnimation, .1f, 1f));
            }
        }

        public virtual void Fade(bool state, float duration)
        {
            Fader.gameObject.SetActive(true);
            StartCoroutine(MMFade.FadeImage(Fader, duration, state ? new Color(0, 0, 0, 1) : new Color(0, 0, 0, 0)));
        }
	}
}
