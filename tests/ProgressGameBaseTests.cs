using UnityEngine;
using Xunit;

public class ProgressGameBaseTests : EngineTest
{
    [Fact]
    public void APopupShowsAndHidesWithItsAnimations()
    {
        StartGame();
        Tap("Button Upgrades");
        GameObject popup = Find("popup_upgrades");
        Animator animator = popup.GetComponent<Animator>();
        Assert.True(popup.activeSelf);
        Assert.False(Find("MainScreen").activeSelf);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("popup_upgrades_in"));

        Tap("Button Upgrades Back");
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("popup_upgrades_out"));
        Assert.True(Find("MainScreen").activeSelf);
        EngineLoop.Run(0.5f);
        Assert.False(popup.activeSelf);
    }
}
