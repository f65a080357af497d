/*
 * Follows startup from the Load scene. Loading it sets up CoreServices and the
 * PersistenceController in the locator. Two frames later the Game scene is active with its UI and
 * mines. After 2.8 more seconds the loader has stopped and the Load object is gone, while
 * CoreServices remains.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : EngineTest
{
    [Fact]
    public void LoadSceneGivesWayToTheGame()
    {
        GameScenes.Register();
        SceneManager.LoadScene("Load");
        Assert.Equal("Load", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("CoreServices"));
        Assert.NotNull(Locator.Instance.Locate<PersistenceController>());

        EngineLoop.RunFrame();
        EngineLoop.RunFrame();
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.True(LoadController.s_running);
        Assert.Contains(SceneManager.GetSceneByName("Game").GetRootGameObjects(), go => go.name == "UI Root");
        Assert.NotNull(GameObject.Find("prefab_Asset_Container_virtualCoin"));

        EngineLoop.Run(2.8f);
        Assert.False(LoadController.s_running);
        Assert.Null(GameObject.Find("Load"));
        Assert.NotNull(GameObject.Find("CoreServices"));
    }
}
