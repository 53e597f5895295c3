// Stand-in for UnityEngine.SceneManagement (not the real engine): scenes are empty and named; loads unload the
// previous scenes' objects (but DontDestroyOnLoad ones) and fire sceneLoaded, where host or tests add objects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene : IEquatable<Scene>
	{
		readonly int _handle;
		internal Scene(int handle) { _handle = handle; }
		public int handle => _handle;
		public string name => SceneManager.Data(_handle)?.name;
		public bool isLoaded => SceneManager.Data(_handle)?.loaded ?? false;
		public GameObject[] GetRootGameObjects()
		{
			int h = _handle;
			return EngineLoop.AllGameObjects().Where(g => g.transform.parent == null && g._sceneHandle == h).ToArray();
		}
		public bool Equals(Scene other) => _handle == other._handle;
		public override bool Equals(object obj) => obj is Scene s && Equals(s);
		public override int GetHashCode() => _handle;
		public static bool operator ==(Scene a, Scene b) => a._handle == b._handle;
		public static bool operator !=(Scene a, Scene b) => a._handle != b._handle;
	}

	public static class SceneManager
	{
		internal class SceneData { public string name; public bool loaded = true; }

		internal const int DontDestroyOnLoadHandle = -1;
		static readonly Dictionary<int, SceneData> _scenes = new Dictionary<int, SceneData>();
		static readonly List<int> _loaded = new List<int>();
		static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> _pending = new List<(string, LoadSceneMode, AsyncOperation)>();
		static int _nextHandle;
		static int _active;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		static SceneManager() => Reset();

		internal static SceneData Data(int handle) => _scenes.TryGetValue(handle, out SceneData d) ? d : null;
		internal static int ActiveHandle => _active;

		internal static void Reset()
		{
			_scenes.Clear(); _loaded.Clear(); _pending.Clear();
			_scenes[DontDestroyOnLoadHandle] = new SceneData { name = "DontDestroyOnLoad" };
			_active = NewScene("Startup");
		}

		static int NewScene(string name)
		{
			int h = ++_nextHandle;
			_scenes[h] = new SceneData { name = name };
			_loaded.Add(h);
			return h;
		}

		public static int sceneCount => _loaded.Count;
		public static Scene GetActiveScene() => new Scene(_active);
		public static Scene GetSceneByName(string name) => new Scene(_loaded.FirstOrDefault(h => _scenes[h].name == name));
		public static bool SetActiveScene(Scene scene)
		{
			if (!_loaded.Contains(scene.handle)) { return false; }
			Scene old = GetActiveScene();
			_active = scene.handle;
			activeSceneChanged?.Invoke(old, scene);
			return true;
		}

		/// <summary>As in Unity, the load completes at the start of the next frame.</summary>
		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		/// <summary>
		/// Any name loads, as an empty scene, whereas Unity refuses scenes that are not added to
		/// the build settings.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode) => _pending.Add((sceneName, mode, null));

		public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			_pending.Add((sceneName, mode, op));
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
		/// <summary>
		/// The scene unloads within this call and the returned operation is already done, unlike
		/// Unity. The last loaded scene can also be unloaded here, leaving none, which Unity does
		/// not allow.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			var op = new AsyncOperation();
			Unload(scene.handle);
			op.Finish();
			return op;
		}

		static void Unload(int handle)
		{
			if (!_loaded.Contains(handle)) { return; }
			foreach (GameObject root in new Scene(handle).GetRootGameObjects()) { EngineLoop.DestroyNow(root); }
			_loaded.Remove(handle);
			_scenes[handle].loaded = false;
			if (_active == handle && _loaded.Count > 0) { _active = _loaded[0]; }
			sceneUnloaded?.Invoke(new Scene(handle));
		}

		/// <summary>Called by the frame loop: async loads make progress, due loads happen.</summary>
		internal static void ProcessPending()
		{
			foreach (var p in _pending.ToList())
			{
				if (p.op != null)
				{
					// Progress moves a fixed 0.3 per call instead of following real loading. It
					// goes 0.3, 0.6, then 0.9, and the scene loads on the fourth call if
					// activation is allowed.
					if (p.op.progress < 0.9f) { p.op.progress = Math.Min(0.9f, p.op.progress + 0.3f); continue; }
					if (!p.op.allowSceneActivation) { continue; }
				}
				_pending.Remove(p);
				Load(p.name, p.mode);
				p.op?.Finish();
			}
		}

		static void Load(string name, LoadSceneMode mode)
		{
			Scene old = GetActiveScene();
			if (mode == LoadSceneMode.Single)
			{
				foreach (int h in _loaded.ToList()) { Unload(h); }
			}
			int handle = NewScene(name);
			if (mode == LoadSceneMode.Single) { _active = handle; }
			Debug.Log("Scene loaded: " + name + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
			sceneLoaded?.Invoke(new Scene(handle), mode);
			if (mode == LoadSceneMode.Single) { activeSceneChanged?.Invoke(old, new Scene(handle)); }
		}
	}
}

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public float progress { get; internal set; }
		public bool isDone { get; private set; }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		public event Action<AsyncOperation> completed;

		internal void Finish()
		{
			progress = 1f;
			isDone = true;
			completed?.Invoke(this);
		}
	}

	/// <summary>Accepts the bundle's bytes and keeps a record of it; it loads nothing.</summary>
	public class AssetBundle : Object
	{
		static readonly List<AssetBundle> _loaded = new List<AssetBundle>();
		public int size { get; private set; }

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			var bundle = new AssetBundle { size = binary.Length, name = "bundle" + _loaded.Count };
			_loaded.Add(bundle);
			return bundle;
		}

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
		{
			var request = new AssetBundleCreateRequest { assetBundle = LoadFromMemory(binary) };
			request.Finish();
			return request;
		}

		public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() => _loaded.ToArray();
		/// <summary>
		/// The argument is ignored and only the record is dropped, whereas in Unity true also
		/// unloads the objects loaded from the bundle.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) => _loaded.Remove(this);
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}
}
