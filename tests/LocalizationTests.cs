/*
 * Tests how the displayed language is chosen from the locale environment variables, or from the
 * values given for Steam when a SteamManager exists. They also check that LocalizeText fills text
 * components from keys and logs keys it cannot find, and that KeyboardVsGamepadUIParent and
 * PlatformSpecificUIParent switch their children by pad count and platform. Each language test
 * sets the variables before it first touches LocalizationAndPlatform.Instance, and Dispose puts
 * the previous values back afterwards.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DalviBex.Joggernauts.Tests
{
	public class LocalizationTests : EngineTest
	{
		/// <summary>
		/// The order here is also the index order of _savedLang, which Dispose relies on.
		/// </summary>
		static readonly string[] LangVars = { "LANGUAGE", "LC_ALL", "LC_MESSAGES", "LANG" };
		/// <summary>
		/// xUnit builds a new instance for each test, so this captures the values as they were
		/// before that test; a null entry means the variable was unset.
		/// </summary>
		readonly string[] _savedLang = Array.ConvertAll(LangVars, Environment.GetEnvironmentVariable);

		/// <summary>
		/// LANGUAGE always gets the system value, while LC_ALL and LANG get the Steam value when
		/// one is given, else the system value. For example ("de_DE.UTF-8", "it_IT.UTF-8") gives
		/// LANGUAGE=de_DE.UTF-8 and LC_ALL=LANG=it_IT.UTF-8.
		/// </summary>
		static void SetLanguage(string system, string steam = null)
		{
			Environment.SetEnvironmentVariable("LANGUAGE", system);
			Environment.SetEnvironmentVariable("LC_ALL", steam ?? system);
			// Cleared so that a value inherited from the machine running the tests takes no part.
			Environment.SetEnvironmentVariable("LC_MESSAGES", null);
			Environment.SetEnvironmentVariable("LANG", steam ?? system);
		}

		public override void Dispose()
		{
			// Restores each variable by matching index, including unsetting the ones that were
			// null, before the base teardown runs.
			for (int i = 0; i < LangVars.Length; i++) { Environment.SetEnvironmentVariable(LangVars[i], _savedLang[i]); }
			base.Dispose();
		}

		/// <summary>
		/// Swaps Console.Out for a StringWriter only while the action runs, and restores the writer
		/// in finally even if the action throws; the returned string is everything written
		/// meanwhile.
		/// </summary>
		static string CaptureLog(Action action)
		{
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			try { action(); } finally { Console.SetOut(console); }
			return log.ToString();
		}

		[Fact]
		public void FrenchSystemGivesFrenchTextsAndMissingKeysAreLogged()
		{
			SetLanguage("fr_FR.UTF-8");
			TextMeshProUGUI tmp = Scene<TextMeshProUGUI>(t => t.gameObject.AddComponent<LocalizeText>().localizationKey = "level_name_w1_0100");

			Assert.Equal(Localization.french, LocalizationAndPlatform.Instance.displayedLocalization);
			Assert.Equal("Tutoriel", tmp.text);
			Assert.Equal("Tutoriel", LocalizationAndPlatform.Instance.LocalizedString("level_name_w1_0100"));
			string result = "";
			// result starts as "" rather than null, so Assert.Null proves that LocalizedString
			// returned null instead of leaving the variable untouched.
			string log = CaptureLog(() => result = LocalizationAndPlatform.Instance.LocalizedString("no_such_key"));
			Assert.Null(result);
			Assert.Contains("Error: Key 'no_such_key' not found", log);

			Text label = null;
			log = CaptureLog(() => label = Scene<Text>(t => { t.text = "old"; t.gameObject.AddComponent<LocalizeText>().localizationKey = "no_such_key"; }));
			Assert.Equal("old", label.text);
			Assert.Contains("Error: Un-localized key  'no_such_key'", log);
			// The missing keys are only written to the console, so they do not count as engine
			// errors.
			Assert.Empty(EngineLoop.Errors);
		}

		[Theory]
		[InlineData(true, "de_DE.UTF-8", "it_IT.UTF-8", Localization.italian)]
		[InlineData(false, "ja_JP.UTF-8", null, Localization.english)]
		public void LanguageComesFromSteamWhenRunningElseFromTheSystem(bool steam, string system, string steamLanguage, Localization expected)
		{
			SetLanguage(system, steamLanguage);
			// In the Steam case the expected language is Italian, from LC_ALL/LANG, and not German
			// from LANGUAGE. Without Steam, a Japanese system locale is expected to give English.
			if (steam) { new GameObject("SteamManager").AddComponent<SteamManager>(); }
			Assert.Equal(expected, LocalizationAndPlatform.Instance.displayedLocalization);
			// The key must resolve in whichever language was chosen.
			Assert.NotNull(LocalizationAndPlatform.Instance.LocalizedString("color_red"));
		}

		[Fact]
		public void KeyboardOrGamepadChildShownByNumberOfPads()
		{
			// With no pad connected, the keyboard child shows at once.
			GameObject keyboard = new GameObject("Keyboard"), gamepad = new GameObject("Gamepad");
			KeyboardVsGamepadUIParent parent = Parent(keyboard, gamepad, false);
			Assert.True(keyboard.activeSelf);
			Assert.False(gamepad.activeSelf);

			Rewired.ReInput.controllers.ConnectJoystick();
			// With one pad the gamepad child takes over after the first turn, and a further 180
			// frames bring the keyboard child back.
			EngineLoop.Frames(181); // one pad: the two take turns every 3 seconds
			Assert.False(keyboard.activeSelf);
			Assert.True(gamepad.activeSelf);
			EngineLoop.Frames(180);
			Assert.True(keyboard.activeSelf);
			Assert.False(gamepad.activeSelf);

			GameObject k2 = new GameObject("K2"), g2 = new GameObject("G2");
			// With the any-number flag set, a single pad is enough to show the gamepad child
			// straight away.
			Parent(k2, g2, true);
			Assert.False(k2.activeSelf);
			Assert.True(g2.activeSelf);

			// Four pads in all: the first parent, built without the flag, now shows the gamepad
			// child.
			for (int i = 0; i < 3; i++) { Rewired.ReInput.controllers.ConnectJoystick(); }
			EngineLoop.Frames(180);
			Assert.False(keyboard.activeSelf);
			Assert.True(gamepad.activeSelf);

			// On the Switch platform a newly built parent leaves both children active.
			LocalizationAndPlatform.Instance.displayedPlatform = Platform.nintendoSwitch;
			GameObject k3 = new GameObject("K3"), g3 = new GameObject("G3");
			Parent(k3, g3, true);
			EngineLoop.Frames(2);
			Assert.True(k3.activeSelf && g3.activeSelf);
			Assert.Empty(EngineLoop.Errors);
		}

		static KeyboardVsGamepadUIParent Parent(GameObject keyboard, GameObject gamepad, bool gamepadOnlyForAnyPads) => Scene<KeyboardVsGamepadUIParent>(p =>
			(p.forKeyboard, p.forGamepad, p.showGamepadOnlyOptionForAnyNumberOfGamepads) = (keyboard, gamepad, gamepadOnlyForAnyPads));

		[Fact]
		public void PlatformSpecificChildrenShownOnlyOnTheirPlatforms()
		{
			// Builds a child with the given active state under a PlatformSpecificUIParent for the
			// given platforms, optionally beside a disabled KeyboardVsGamepadUIParent, and reports
			// whether the child is active afterwards.
			bool ChildActiveAfterEnable(bool childActive, bool keyboardVsGamepad, params Platform[] platforms)
			{
				GameObject child = Go("Child", childActive);
				Scene<PlatformSpecificUIParent>(p =>
				{
					child.transform.SetParent(p.transform);
					p.childrenActiveFor = platforms;
					if (keyboardVsGamepad) { p.gameObject.AddComponent<KeyboardVsGamepadUIParent>().enabled = false; }
				});
				return child.activeSelf;
			}
			// The cases below assume the default platform is PC.
			Assert.Equal(Platform.pc, LocalizationAndPlatform.Instance.displayedPlatform);
			Assert.True(ChildActiveAfterEnable(false, false, Platform.nintendoSwitch, Platform.pc));
			Assert.False(ChildActiveAfterEnable(true, false, Platform.nintendoSwitch));
			Assert.False(ChildActiveAfterEnable(false, true, Platform.pc)); // left to KeyboardVsGamepadUIParent
		}
	}
}
