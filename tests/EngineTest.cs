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

    /// <summary> Starts the game in its "Game" scene, through the game's own start code. </summary>
    protected static void StartGame()
    {
        GameScenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
        EngineLoop.RunFrame();
    }

    protected static GameObject Find(string name)
    {
        GameObject found = null;
        foreach (GameObject root in EngineLoop.RootObjects())
        {
            found = found ?? GameUtils.JALDALIXUtil.FindGameObject(root, name);
        }
        return found;
    }

    protected static void Tap(string name)
    {
        Find(name).SendMessage("OnClick");
    }

    public virtual void Dispose()
    {
        EngineLoop.Reset();
        Directory.Delete(m_dataPath, true);
    }
}
