using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty scene with its own PlayerPrefs folder; script exceptions fail the test.
public abstract class HostTest : IDisposable
{
	/// <summary>
	/// A new folder per test, so no test reads PlayerPrefs another test wrote.
	/// </summary>
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected HostTest()
	{
		Host.Reset();
		Host.Quiet = true;
		Host.ThrowExceptions = true;
		Host.PersistentDataPath = dataPath;
	}

	public void Dispose()
	{
		Host.Reset();
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
	}
}
