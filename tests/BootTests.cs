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
			int bundlesBefore = AssetBundle.GetAllLoadedAssetBundles().Count();

			new GameObject("StartupLoader").AddComponent<StartupLoader>();
			Assert.Equal(1600, Screen.width);
			Assert.Equal(900, Screen.height);
			Assert.Equal(4, QualitySettings.antiAliasing);

			EngineLoop.Frames(5);
			Assert.Equal("SplashAndLoad", SceneManager.GetActiveScene().name);
			Assert.Equal(bundlesBefore + 3, AssetBundle.GetAllLoadedAssetBundles().Count());
			Assert.NotNull(Object.FindObjectOfType<StartupLoader>());
		}
	}
}
