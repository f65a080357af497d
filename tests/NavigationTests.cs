/*
 * Checks controller navigation. Each InControl press goes through InputManager, down for one frame
 * and up the next, and the tests then read UICamera.selectedObject to see which widget is selected
 * and what the press did to the game state. The tests assert that popups and dialogs hold the
 * selection while open, and that Back returns it to the main screen.
 */
using InControl;
using UnityEngine;
using Xunit;

public class NavigationTests : EngineTest
{
    static ProgressGameBase.State State { get { return ProgressGameBase.s_gameState; } }

    /// <summary> The control is down for a frame, then up for the next. </summary>
    static void Press(string control)
    {
        // InputManager.Press returns false for a control name it does not know, which the final
        // "Button" check in the first test relies on.
        Assert.True(InputManager.Press(control));
        EngineLoop.RunFrame();
        EngineLoop.RunFrame();
    }

    static string Selected
    {
        get { return UICamera.selectedObject.name; }
    }

    [Fact]
    public void TheMainScreenMovesTheSelectionAndSelectTapsIt()
    {
        StartGame();
        State.Funds = 1000;
        // The first press turns controller mode on and selects the buy button whose grandparent is
        // the virtualCoin container.
        Press("DPadDown");
        Assert.True(GameController.ControllerActive);
        Assert.Equal("Button_BuyProgressLevel", Selected);
        Assert.Same(Find("prefab_Asset_Container_virtualCoin"), UICamera.selectedObject.transform.parent.parent.gameObject);
        // Action1 taps the selected buy button, and with 1000 funds the owned count goes from 1 to
        // 2.
        Press("Action1");
        Assert.Equal(2, State.m_progressControllerState["0"].m_numberOwned);
        Press("LeftArrow");
        Assert.Equal("Sprite Work", Selected);
        Assert.False(InputManager.Press("Button"));
    }

    [Fact]
    public void APopupTakesTheInputUntilBackClosesIt()
    {
        StartGame();
        Tap("Button Upgrades");
        EngineLoop.RunFrame();
        Press("DPadDown");
        Assert.Equal("Button Upgrades Back", Selected);
        Press("Escape");
        // The popup takes time to close, so 0.4 seconds run before its active flag is checked.
        EngineLoop.Run(0.4f);
        Assert.False(Find("popup_upgrades").activeSelf);
        Assert.True(Find("MainScreen").activeSelf);

        Press("DPadDown");
        Assert.Equal("Button_BuyProgressLevel", Selected);
    }

    [Fact]
    public void LeftAndRightStepTheProfileSlidersAndUpAndDownScrollTheLedger()
    {
        StartGame();
        Tap("Button Stats");
        EngineLoop.RunFrame();
        // Two Left presses land on the music control and leave the music volume at 0.8. After Down
        // moves to the sound control, Left, Right and Left net one step and leave 0.9.
        Press("LeftArrow");
        Press("LeftArrow");
        Assert.Equal("Music Control", Selected);
        Assert.Equal(0.8, State.m_musicVolume, 5);
        Press("DownArrow");
        Press("LeftArrow");
        Press("RightArrow");
        Press("LeftArrow");
        Assert.Equal("SFX Control", Selected);
        Assert.Equal(0.9, State.m_soundVolume, 5);

        Tap("Button Ledger");
        EngineLoop.RunFrame();
        Transform view = Find("ScrollView Number Names").transform;
        float top = view.localPosition.y;
        Press("DPadDown");
        // In the ledger, Down scrolls the list view up by 5 units instead of moving the selection.
        Assert.Equal(top + 5f, view.localPosition.y, 3);
        Press("Escape");
        // Escape closes only the ledger and leaves the profile popup open.
        Assert.False(Find("ScrollView Ledger Anchor").activeSelf);
        Assert.True(Find("popup_profile").activeSelf);
    }

    [Fact]
    public void ADialogConfirmsWithSelectAndCancelsWithBack()
    {
        StartGame();
        State.Funds = 123;
        Tap("Button Stats");
        EngineLoop.RunFrame();
        Tap("Button Reset Game");
        EngineLoop.RunFrame();
        // Escape cancels the reset dialog, so no DialogController remains and funds stay at 123.
        // Return later confirms it and funds drop to 0.
        Press("Escape");
        EngineLoop.RunFrame();
        Assert.Empty(Find("UI Root").GetComponentsInChildren<DialogController>());
        Assert.Equal(123, State.Funds);

        Tap("Button Reset Game");
        EngineLoop.RunFrame();
        Press("Return");
        EngineLoop.RunFrame();
        Assert.Equal(0, State.Funds);
    }
}
