/*
 * Boots the game through StartupLoader. The saved PlayerPrefs graphics settings take effect as
 * soon as the loader is added; frames then bring up SplashAndLoad and read bundles until the title
 * scene loads and the loader is gone.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace DalviBex.Joggernauts.Tests
{
	public class BootTests : EngineTest
	{
		[Fact]
		public void StartupAppliesGraphicsReadsBundlesAndLoadsSplash()
		{
			PlayerPrefs.SetInt("ResolutionWidth", 1600);
			PlayerPrefs.SetInt("AntiAliasing", 4);
			// Bundle counts are checked against this baseline, so any bundles already loaded don't
			// matter: 3 more are expected by the splash, and 14 (3 + 11) by the title.
			int bundlesBefore = AssetBundle.GetAllLoadedAssetBundles().Count();

			new GameObject("StartupLoader").AddComponent<StartupLoader>();
			Assert.Equal(1600, Screen.width);
			Assert.Equal(900, Screen.height);
			Assert.Equal(4, QualitySettings.antiAliasing);

			EngineLoop.Frames(5);
			Assert.Equal("SplashAndLoad", SceneManager.GetActiveScene().name);
			Assert.Equal(bundlesBefore + 3, AssetBundle.GetAllLoadedAssetBundles().Count());
			Assert.NotNull(Object.FindObjectOfType<StartupLoader>());

			// SplashAndLoad's loading screen has the game's 11 bundles read (the world1 scenes patch among them) before the title, then StartupLoader finishes.
			BuildLoadingScreen(SceneManager.GetActiveScene(), LoadSceneMode.Single);
			Assert.True(EngineLoop.RunUntil(() => ActiveScene == nameof(SceneName.Menu015_title), 300));
			Assert.Equal(bundlesBefore + 14, AssetBundle.GetAllLoadedAssetBundles().Count());
			Assert.Null(Object.FindObjectOfType<StartupLoader>());
			Assert.Empty(EngineLoop.Errors);
		}
	}
}
