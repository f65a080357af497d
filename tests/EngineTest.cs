using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary> Each test starts with an empty scene, fresh game time and its own data folder. </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Directory.CreateDirectory(m_dataPath);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", m_dataPath);
        EngineLoop.Reset();
    }

    public virtual void Dispose()
    {
        EngineLoop.Reset();
        Directory.Delete(m_dataPath, true);
    }
}
