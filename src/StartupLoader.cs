/*
 * Persistent loader that reads asset bundles from the StandaloneWindows folder under streaming
 * assets. On its second Update it loads the intro bundles synchronously and opens the
 * SplashAndLoad scene; later callers load the game bundles with LoadGameAsync or LoadGameBlocking,
 * poll IsGameLoaded, and set Finished, which makes the next Update destroy the loader and clear
 * the singleton.
 */
using MoreMountains.Tools;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DalviBex.Joggernauts
{
	public class StartupLoader : PersistentSingleton<StartupLoader>
	{
		public bool Finished { get; set; }

		protected List<AssetBundleCreateRequest> _requests;
		protected string _path;
		/// <summary>
		/// Frame countdown before the intro load: 1 skips the first Update, 0 loads, and -1 means
		/// done.
		/// </summary>
		protected int _loadAtZero = 1;

		protected override void Awake ()
		{
			base.Awake ();

			// Only the surviving singleton sets its name and path; graphics are applied on every
			// Awake.
			if (this == _instance)
			{
				name = "StartupLoader";
				_path = Application.streamingAssetsPath;
                _path += "/StandaloneWindows";
			}

			JoggernautsGraphics.ApplyAll ();
		}

		protected virtual void Update ()
		{
			if (Finished)
			{
				// Finished is checked first, so a loader finished before the intro load never runs
				// it.
				_instance = null;
				Destroy (gameObject);
				return;
			}

			if (_loadAtZero == 0)
			{
				// Set before loading so the load runs only once.
				_loadAtZero = -1;
				LoadGeneralBlocking ();
				return;
			}
			else if (_loadAtZero > 0)
			{
				_loadAtZero--;
			}
		}

		protected virtual void LoadGeneralBlocking()
		{
			// Each file is read fully into memory first; a missing file makes File.ReadAllBytes
			// throw.
			AssetBundle.LoadFromMemory(LoadFromFileWithFs(_path + "/rewired-internal-data")); // internal rewired data

			AssetBundle.LoadFromMemory(LoadFromFileWithFs(_path + "/intro-sequence")); // intro sequence assets

			AssetBundle.LoadFromMemory(LoadFromFileWithFs(_path + "/intro-sequence-scenes")); // intro sequence scenes

			SceneManager.LoadScene("SplashAndLoad");
		}

		public virtual void LoadGameAsync()
		{
			// Eleven bundles; each file is still read synchronously here, and only the bundle
			// decoding is asynchronous. Calling again replaces the list.
			_requests = new List<AssetBundleCreateRequest>();

			_requests.Add(AssetBundle.LoadFromMemoryAsync(LoadFromFileWithFs(_path + "/general"))); // general assets

			_requests.Add(AssetBundle.LoadFromMemoryAsync(LoadFromFileWithFs(_path + "/general-scenes"))); // general scenes

			_requests.Add(AssetBundle.LoadFromMemoryAsync(LoadFromFileWithFs(_path + "/world1"))); // world1 assets

			_requests.Add(AssetBundle.LoadFromMemoryAsync(LoadFromFileWithFs(_path + "/world1-scenes"))); // world1 scenes

			_requests.Add(AssetBundle.LoadFromMemoryAsync(LoadFromFileWithFs(_path + "/world1-scenes-patch1"))); // world1 scenes patch 1

			_requests.Add(AssetBundle.LoadFromMemoryAsync(LoadFromFileWithFs(_path + "/world2"))); // world2 assets

			_requests.Add(AssetBundle.LoadFromMemoryAsync(LoadFromFileWithFs(_path + "/world2-scenes"))); // world2 scenes

			_requests.Add(AssetBundle.LoadFromMemoryAsync(LoadFromFileWithFs(_path + "/world3"))); // world3 assets

			_requests.Add(AssetBundle.LoadFromMemoryAsync(LoadFromFileWithFs(_path + "/world3-scenes"))); // world3 scenes

			_requests.Add(AssetBundle.LoadFromMemoryAsync(LoadFromFileWithFs(_path + "/worldpods"))); // worldpods assets

			_requests.Add(AssetBundle.LoadFromMemoryAsync(LoadFromFileWithFs(_path + "/worldpods-scenes"))); // worldpods scenes
		}

        /// <summary>
        /// The same eleven bundles as LoadGameAsync in the same order, all loaded on the calling
        /// thread.
        /// </summary>
        public virtual void LoadGameBlocking()
        {
            AssetBundle.LoadFromMemory(LoadFromFileWithFs(_path + "/general")); // general assets

            AssetBundle.LoadFromMemory(LoadFromFileWithFs(_path + "/general-scenes")); // general scenes

            AssetBundle.LoadFromMemory(LoadFromFileWithFs(_path + "/world1")); // world1 assets

            AssetBundle.LoadFromMemory(LoadFromFileWithFs(_path + "/world1-scenes")); // world1 scenes

            AssetBundle.LoadFromMemory(LoadFromFileWithFs(_path + "/world1-scenes-patch1")); // world1 scenes patch 1

            AssetBundle.LoadFromMemory(LoadFromFileWithFs(_path + "/world2")); // world2 assets

            AssetBundle.LoadFromMemory(LoadFromFileWithFs(_path + "/world2-scenes")); // world2 scenes

            AssetBundle.LoadFromMemory(LoadFromFileWithFs(_path + "/world3")); // world3 assets

            AssetBundle.LoadFromMemory(LoadFromFileWithFs(_path + "/world3-scenes")); // world3 scenes

            AssetBundle.LoadFromMemory(LoadFromFileWithFs(_path + "/worldpods")); // worldpods assets

            AssetBundle.LoadFromMemory(LoadFromFileWithFs(_path + "/worldpods-scenes")); // worldpods scenes
        }

        public virtual bool IsGameLoaded()
		{
			// False until LoadGameAsync has run.
			if (_requests == null)
				return false;

			for (int i = 0; i < _requests.Count; i++)
			{
				if (!_requests[i].isDone)
					return false;
			}

			// The list is dropped and background loading priority is raised, so only the first
			// call that sees every request done returns true; later calls return false.
			_requests = null;

			// load complete
			Application.backgroundLoadingPriority = ThreadPriority.High;
			return true;
		}

        private byte[] LoadFromFileWithFs(string filePath)
        {
            // assets are loaded from bytes
            return File.ReadAllBytes(filePath);
        }
    }
}
