/*
 * Moves and scales the menu ship between an outside view, the bridge and the map as menu scenes
 * change, and starts or stops the ship's looping ambient sound. A caller asks
 * TimeForTransitionToShipScene how long the move will take, which also queues the target state.
 * Update then animates bridgePivot from its current position and scale to that state's values over
 * that time. When the move completes, it records the new state and plays or stops the ambient
 * event. Timing uses unscaled time, so moves still run while the game's time scale is zero.
 */
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.Tools;


namespace DalviBex.Joggernauts
{
    public class MenuShipManager : Singleton<MenuShipManager> {
        public enum ShipState {
            Outside = 100,
            Bridge = 200,
            Map = 300,
            None = 999
        }

        // Serialized
        public Transform bridgePivot;
        /// <summary>
        /// Given the animation state for the target when a transition begins: "ShipOutside" for
        /// Outside, "ShipInside" for Bridge and Map.
        /// </summary>
        public Animator coachToggleAnimator;
        /// <summary>
        /// Full-screen image that covers the ship; SetHideShip snaps it opaque or fades it out.
        /// </summary>
        public Image hideShip;


        // Logic

        public static MenuShipManager JogInstance {
            // Checks _instance first, so callers get null rather than reaching Instance when no
            // manager exists yet.
            get {
                if (_instance) {
                    return Instance;
                } else {
                    return null;
                }
            }
        }

        /// <summary>
        /// Starts as None, so the first scene request snaps to its state in zero time instead of
        /// animating.
        /// </summary>
        private ShipState currentShipState = ShipState.None;
        /// <summary>
        /// Negative means the queued transition has not captured its start values yet; Update fills
        /// them in on its next frame.
        /// </summary>
        private float transitionTimeStart = -1;
        private float transitionTimeEnd;
        private float transitionTimeTotal;
        /// <summary>
        /// Queued or running target; None means no transition is in progress.
        /// </summary>
        private ShipState transitionState = ShipState.None;
        private Vector3 transitionStartPosition;
        private Vector3 transitionStartScale;
        private Vector3 transitionEndPosition;
        private Vector3 transitionEndScale;
        private static float bridgeX;
        /// <summary>
        /// Local x of bridgePivot for the map view; Outside and Bridge use bridgeX instead.
        /// </summary>
        private static float mapX = -2313f;
        private static float defaultShipTransitionTime = 1f;

        // Ambient FX
        // Reference: https://www.fmod.com/resources/documentation-unity?version=2.02&page=examples-basic-playback.html#playing-one-shot-events-monobehaviour-
        // Reference: https://www.fmod.com/resources/documentation-unity?version=2.02&page=examples-basic-playback.html#handling-game-object-movement-advanced-playback
        // Note, always set new instances to NULL in OnDestroy

        [Header("FMOD")]
        [FMODUnity.EventRef]
        public string shipAmbientFX;
        private FMOD.Studio.EventInstance _shipAmbientEvent;

        /// <summary>
        /// Creates the event instance once. Playback is started only later, by PlayAmbientSFX, when
        /// the ship reaches Bridge or Map.
        /// </summary>
        private void Start() {
            // Ambient FX
            if (!string.IsNullOrEmpty(shipAmbientFX)) {
                _shipAmbientEvent = FMODUnity.RuntimeManager.CreateInstance(shipAmbientFX);
            }
        }

        /// <summary>
        /// Hiding forces the image's alpha to 1 and activates it at once, keeping its colour.
        /// Showing fades it to clear over 0.1 seconds in a coroutine instead of switching it off.
        /// </summary>
        public void SetHideShip(bool hide) {
            if (hide) {
                hideShip.color = new Color(hideShip.color.r, hideShip.color.g, hideShip.color.b, 1f);
                hideShip.gameObject.SetActive(hide);
            } else {
                StartCoroutine(MMFade.FadeImage(hideShip, 0.1f, Color.clear));
            }
        }

        /// <summary>
        /// Starts the event only when it is stopped, so moving between Bridge and Map keeps one
        /// loop playing instead of restarting it.
        /// </summary>
        private void PlayAmbientSFX() {
            if (!string.IsNullOrEmpty(shipAmbientFX)) {
                if (_shipAmbientEvent.isValid()) {
                    FMOD.Studio.PLAYBACK_STATE playbackState;
                    _shipAmbientEvent.getPlaybackState(out playbackState);
                    if (playbackState == FMOD.Studio.PLAYBACK_STATE.STOPPED) {
                        _shipAmbientEvent.start();
                    }
                }
            }
        }

        /// <summary>
        /// ALLOWFADEOUT lets the event fade out as it stops, rather than cutting off.
        /// </summary>
        private void StopAmbientSFX() {
            if (!string.IsNullOrEmpty(shipAmbientFX)) {
                if (_shipAmbientEvent.isValid()) {
                    _shipAmbientEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                }
            }
        }

        /// <summary>
        /// Stops immediately, then releases and clears the handle, so the instance does not outlive
        /// the manager.
        /// </summary>
        void OnDestroy() {
            if (_shipAmbientEvent.isValid()) {
                _shipAmbientEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                _shipAmbientEvent.release();
                _shipAmbientEvent.clearHandle();
            }
        }


        /// <summary>
        /// Resetting the start time to -1 makes Update take fresh start values on its next frame,
        /// even if a transition is still running.
        /// </summary>
        private void TransitionToState(ShipState toState, float totalTime) {
            transitionTimeStart = -1;
            transitionTimeTotal = totalTime;
            transitionState = toState;
        }

        /// <summary>
        /// Maps a scene to a ship state and queues a transition only when that state differs from
        /// the current one. It returns the seconds the move will take. For example, from Bridge to
        /// Story220_worldSelect it returns 1 and queues Map. From None it returns 0, and requesting
        /// the current state also returns 0. Scenes not listed give a target of None.
        /// </summary>
        public float TimeForTransitionToShipScene(SceneName newSceneName) {
            float timeToTakeForTransition = 0;
            ShipState newState = ShipState.None;
            switch (newSceneName) {
                case SceneName.Menu015_title:
                    newState = ShipState.Outside;
                    break;
                case SceneName.Menu020_saveSelect:
                case SceneName.Menu030_modeSelect:
                case SceneName.Menu050_credits:
                case SceneName.Shared110_controllers:
                case SceneName.Shared120_characters:
                case SceneName.Shared140_deck:
                    newState = ShipState.Bridge;
                    break;
                case SceneName.Story220_worldSelect:
                    newState = ShipState.Map;
                    break;
            }

            // Compares with the settled state only, not with a transition that is still running.
            if (newState != currentShipState) {
                if (currentShipState == ShipState.None) {
                    timeToTakeForTransition = 0;
                } else {
                    timeToTakeForTransition = defaultShipTransitionTime;
                }

                TransitionToState(newState, timeToTakeForTransition);
            }

            return timeToTakeForTransition;
        }

        private void Update() {
            if (transitionState != ShipState.None) {
                // Captures the pivot's current position and scale as the start, so a new
                // transition begins from wherever the last one left off.
                if (transitionTimeStart < 0) {
                    transitionTimeStart = Time.unscaledTime;
                    transitionTimeEnd = Time.unscaledTime + transitionTimeTotal;
                    transitionStartPosition = bridgePivot.localPosition;
                    transitionStartScale = bridgePivot.localScale;
                    SetEndValuesForState(transitionState);
                }

                // Defaults to 1 so a near-zero duration finishes on the first frame and avoids
                // dividing by zero.
                float elapsed = 1.0f;
                if (transitionTimeTotal > 0.001f) {
                    // Fraction of the duration elapsed. For example, with a start of 10, an end of
                    // 11 and an unscaled time of 10.25, this gives 0.25. Values past 1 are clamped
                    // by Vector3.Lerp, so the pivot ends exactly on its target.
                    elapsed = (Time.unscaledTime - transitionTimeStart) / (transitionTimeEnd - transitionTimeStart);
                }

                bridgePivot.localPosition = Vector3.Lerp(transitionStartPosition, transitionEndPosition, elapsed);
                bridgePivot.localScale = Vector3.Lerp(transitionStartScale, transitionEndScale, elapsed);

                // Completion commits the state and clears transitionState, which stops Update from
                // animating until the next request.
                if (elapsed >= 1.0f) {
                    currentShipState = transitionState;
                    transitionState = ShipState.None;

                    switch (currentShipState) {
                        case ShipState.Bridge:
                        case ShipState.Map:
                            PlayAmbientSFX();
                            break;
                        case ShipState.Outside:
                            StopAmbientSFX();
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Each target keeps the pivot's current y and z and sets only x and scale. Outside doubles
        /// the scale at the bridge x, Bridge uses scale 1 at the same x, and Map uses scale 1 at
        /// mapX.
        /// </summary>
        private void SetEndValuesForState(ShipState state) {
            switch (state) {
                case ShipState.Outside:
                    transitionEndPosition = new Vector3(bridgeX, bridgePivot.localPosition.y, bridgePivot.localPosition.z);
                    transitionEndScale = new Vector3(2, 2, 2);
                    coachToggleAnimator.Play("ShipOutside");
                    break;
                case ShipState.Bridge:
                    transitionEndPosition = new Vector3(bridgeX, bridgePivot.localPosition.y, bridgePivot.localPosition.z);
                    transitionEndScale = new Vector3(1, 1, 1);
                    coachToggleAnimator.Play("ShipInside");
                    break;
                case ShipState.Map:
                    transitionEndPosition = new Vector3(mapX, bridgePivot.localPosition.y, bridgePivot.localPosition.z);
                    transitionEndScale = new Vector3(1, 1, 1);
                    coachToggleAnimator.Play("ShipInside");
                    break;
            }
        }
    }
}
