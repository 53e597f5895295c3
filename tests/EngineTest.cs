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
			EngineLoop.Reset();
		}

		public virtual void Dispose()
		{
			EngineLoop.Reset();
			if (Directory.Exists(DataPath)) { Directory.Delete(DataPath, true); }
		}
	}
}
