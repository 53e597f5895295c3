/*
 * Stores resolution width and anti-aliasing in PlayerPrefs and applies them to the screen and
 * quality settings. The setters only write prefs, so a change takes effect only after ApplyAll or
 * the matching Apply method runs. Reset deletes both keys and reapplies, so the defaults of 1920
 * and 2 take over.
 */
using System.Linq;
using UnityEngine;


namespace DalviBex.Joggernauts
{
	public class JoggernautsGraphics : MonoBehaviour {
		private const string kAntiAliasingPrefsKey = "AntiAliasing";
		private const string kResolutionWidthPrefsKey = "ResolutionWidth";
		private const int kDefaultResolutionWidth = 1920;
		private const int kDefaultAntiAliasing = 2;

		public static void Reset() {
			PlayerPrefs.DeleteKey(kAntiAliasingPrefsKey);
			PlayerPrefs.DeleteKey(kResolutionWidthPrefsKey);

			ApplyAll();
		}

		public static void ApplyAll() {
			ApplyResolution();
			ApplyAntiAliasing();
		}
		
		// MARK: - Resolution

		public static void SetResolutionWidth(int width) {
			PlayerPrefs.SetInt(kResolutionWidthPrefsKey, width);
		}

		public static int GetResolutionWidth() {
			return PlayerPrefs.GetInt(kResolutionWidthPrefsKey, kDefaultResolutionWidth);
		}

		public static void ApplyResolution() {
			var prefsWidth = GetResolutionWidth();

			// Returns early when the screen width already matches, so height and fullscreen are
			// not reapplied.
			if (prefsWidth == Screen.width) {
				return;
			}

			var idealResFound = false;
			var applyResolution = Screen.resolutions[0];

			// First pass takes the first resolution whose width matches exactly.
			for (var i = 0; i < Screen.resolutions.Length; i++) {
				if (Screen.resolutions[i].width == prefsWidth) {
					idealResFound = true;
					applyResolution = Screen.resolutions[i];
					break;
				}
			}

			// Resolution from prefs not found, find closest available
			if (idealResFound == false) {
				var minDelta = int.MaxValue;

				for (var i = 0; i < Screen.resolutions.Length; i++) {
					var newDelta = System.Math.Abs(prefsWidth - Screen.resolutions[i].width);

					// Min equals newDelta whenever newDelta <= minDelta, so on ties the later
					// entry wins; e.g. prefs 1800 with 1600 and 2000 available picks 2000.
					if (System.Math.Min(newDelta, minDelta) == newDelta) {
						applyResolution = Screen.resolutions[i];
						minDelta = newDelta;
					}
				}
			}

			// Writes back the chosen width, so the prefs hold a width this display offers.
			SetResolutionWidth (applyResolution.width);

			Screen.SetResolution(applyResolution.width, applyResolution.height, Screen.fullScreen);
			var aspectForcers = FindObjectsOfType<Force_16_9_Aspect>();
			if ((aspectForcers != null) && (aspectForcers.Length > 0)) {
				// Only the first aspect forcer found is called, and it receives the whole array.
				aspectForcers[0].ReForceAllAspects(aspectForcers);
			}
		}

		// MARK: - Anti Aliasing

		public static void SetAntiAliasing(int value) {
			PlayerPrefs.SetInt(kAntiAliasingPrefsKey, value);
		}

		public static int GetAntiAliasing() {
			return PlayerPrefs.GetInt(kAntiAliasingPrefsKey, kDefaultAntiAliasing);
		}

		public static void ApplyAntiAliasing() {
			QualitySettings.antiAliasing = GetAntiAliasing();
		}
	}
}
