using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary> Each test starts with an empty scene, fresh game time, its own data folder and a store not yet started, with nothing paid, as a new process would. </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Directory.CreateDirectory(m_dataPath);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", m_dataPath);
        Environment.SetEnvironmentVariable("GAME_EDITOR", null);
        Stop();
        ((System.Collections.Generic.HashSet<string>)typeof(UnityEngine.Purchasing.UnityPurchasing).GetField("s_paid", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
    }

    static void Stop()
    {
        EngineLoop.Reset();
        ProgressGameBase.s_testEndOfWeek = false;
        foreach (string store in new[] { "m_StoreController", "m_StoreExtensionProvider" })
        {
            typeof(Purchaser).GetField(store, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        }
    }

    /// <summary> Quits the game and starts it again, as a new process. </summary>
    protected static void Restart()
    {
        Stop();
        StartGame();
    }

    /// <summary> Starts the game in its "Game" scene, through the game's own start code. </summary>
    protected static void StartGame()
    {
        GameScenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
        EngineLoop.RunFrame();
    }

    /// <summary> What the action writes to standard output. </summary>
    protected static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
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
