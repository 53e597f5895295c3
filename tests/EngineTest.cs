using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalviBex.Joggernauts.Tests
{
	/// <summary>Each test starts on a fresh engine stand-in with its own persistent data folder.</summary>
	public abstract class EngineTest : IDisposable
	{
		protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "jog-tests-" + Guid.NewGuid().ToString("N"));

		protected EngineTest()
		{
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
			Reset();
		}

		static void Reset()
		{
			EngineLoop.Reset();
			UnityEngine.EventSystems.EventSystem.ResetAll();
			Rewired.ReInput.Reset();
			FMODUnity.RuntimeManager.Reset();
			Steamworks.SteamAPI.Reset();
		}

		public virtual void Dispose()
		{
			Reset();
			if (Directory.Exists(DataPath)) { Directory.Delete(DataPath, true); }
		}
	}
}
