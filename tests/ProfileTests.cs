/*
 * Exercises the profile popup: cloud save and load for a signed-in user, the display name dialog,
 * the volume sliders and game reset. Dialog runs one frame so newly opened dialogs exist, then
 * returns the last DialogController whose message starts with the given text. Answer clicks that
 * dialog's OK or Cancel button. OpenProfileSignedIn taps Connect, which leaves a non-anonymous
 * GooglePlayLogin user for the cloud paths.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProfileTests : EngineTest
{
    static ProgressGameBase.State State { get { return ProgressGameBase.s_gameState; } }

    static DialogController Dialog(string message)
    {
        EngineLoop.RunFrame();
        // Several dialogs can be under the UI root at once, so the last match is taken. Last
        // throws when no message matches, which fails the test.
        return Find("UI Root").GetComponentsInChildren<DialogController>().Last(dialog => dialog.m_messageLabel.text.StartsWith(message));
    }

    static void Answer(string message, bool ok = true)
    {
        DialogController dialog = Dialog(message);
        (ok ? dialog.m_okButton : dialog.m_cancelButton).gameObject.SendMessage("OnClick");
    }

    static void OpenProfileSignedIn()
    {
        StartGame();
        Tap("Button Stats");
        EngineLoop.RunFrame();
        Tap("Button Connect");
        Assert.False(Locator.Instance.Locate<GooglePlayLogin>().GetUser().IsAnonymous);
    }

    [Fact]
    public void CloudSaveAndLoadRoundTripForASignedInUser()
    {
        OpenProfileSignedIn();
        State.Funds = 123;
        State.m_progressControllerState["1"].m_numberOwned = 7;
        Tap("Button Save");
        // Save asks for confirmation first, and a second dialog reports the result.
        Answer("THIS WILL OVERWRITE");
        Assert.Equal("GAME SAVED", Dialog("GAME").m_messageLabel.text);

        State.Funds = 5;
        State.m_progressControllerState["1"].m_numberOwned = 0;
        int restored = 0;
        // The counter checks that the restore callback fires exactly once for one cloud load.
        PersistenceController.Instance.AddOnCloudRestoredCallback(() => restored++);
        Tap("Button Load");
        Answer("OVERWRITE CURRENT GAME?");
        Assert.Equal("GAME LOADED", Dialog("GAME").m_messageLabel.text);
        Assert.Equal(123, State.Funds);
        Assert.Equal(7, State.m_progressControllerState["1"].m_numberOwned);
        Assert.Equal(1, restored);
        // Profit per second is rebuilt from the loaded owned count: 7 × 20 = 140.
        Assert.Equal(7 * 20, State.m_progressControllerState["1"].m_profitPerSec, 6);

        // A second tap on Connect signs out and leaves no user. Load is then disabled, and direct
        // Firebase save and load without a user both report failure to their callbacks.
        Tap("Button Connect");
        Assert.Null(Locator.Instance.Locate<GooglePlayLogin>().GetUser());
        Assert.False(Find("Button Load").GetComponent<UIButton>().isEnabled);
        bool? saved = null, loaded = null;
        PersistenceController.DoSave(PersistenceController.SaveType.Firebase, null, null, (ok, metadata) => saved = ok, null);
        PersistenceController.DoLoad(PersistenceController.SaveType.Firebase, ok => loaded = ok, null);
        // Reading .Value assumes both callbacks have already run; a null there would throw and
        // fail the test.
        Assert.False(saved.Value || loaded.Value);
    }

    [Fact]
    public void DisplayNameIsMaskedAndItsChangesRunOut()
    {
        OpenProfileSignedIn();
        // Before any change, the shown name is the operating system's user name.
        Assert.Equal(Environment.UserName, Find("Label Display Name Value").GetComponent<UILabel>().text);
        Tap("Button Display Name");
        Assert.Equal("Set Display Name", Dialog("Multiplayer Settings").m_input.GetComponent<UILabel>().text);
        // Submitting the unchanged placeholder text asks for no confirmation and spends no change,
        // so 3 remain.
        Answer("Multiplayer Settings");
        Assert.DoesNotContain(Find("UI Root").GetComponentsInChildren<DialogController>(), dialog => dialog.m_messageLabel.text.StartsWith("Confirm"));
        Assert.Equal(3, State.m_nameChangesLeft);

        Tap("Button Display Name");
        Dialog("Multiplayer Settings").m_input.value = "damn Digger";
        Answer("Multiplayer Settings");
        Answer("Confirm your name change");
        // After confirmation the word "damn" is replaced by four asterisks and one change is
        // spent.
        Assert.Equal("**** Digger", State.m_displayName);
        Assert.Equal(2, State.m_nameChangesLeft);
        Assert.Equal("**** Digger", Find("Label Display Name Value").GetComponent<UILabel>().text);

        // With one change left, spending it disables the button and relabels it "No Changes Left".
        State.m_nameChangesLeft = 1;
        Tap("Button Display Name");
        Dialog("Multiplayer Settings").m_input.value = "Digger";
        Answer("Multiplayer Settings");
        Answer("Confirm your name change");
        Assert.False(Find("Button Display Name").GetComponent<UIButton>().isEnabled);
        Assert.Equal("No Changes Left", Find("Label Display Button").GetComponent<UILabel>().text);
    }

    [Fact]
    public void VolumeSlidersChangeTheVolumes()
    {
        StartGame();
        Tap("Button Stats");
        EngineLoop.RunFrame();
        // Setting a slider's value writes straight through to the state volume without running a
        // frame.
        Find("Slider Music").GetComponent<UISlider>().value = 0.25f;
        Find("Slider Sound").GetComponent<UISlider>().value = 0.5f;
        Assert.Equal(0.25, State.m_musicVolume);
        Assert.Equal(0.5, State.m_soundVolume);
    }

    [Fact]
    public void ResetAsksThenStartsANewGame()
    {
        OpenProfileSignedIn();
        State.Funds = 500;
        State.m_progressControllerState["0"].m_numberOwned = 20;
        // A cloud save is made first so the reset can be shown to delete the cloud files as well.
        PersistenceController.DoSave(PersistenceController.SaveType.Firebase, null, Locator.Instance.Locate<GooglePlayLogin>().GetUser(), (ok, metadata) => { }, null);
        Tap("Button Reset Game");
        // Cancel keeps funds at 500. Confirming resets funds to 0 and mine "0" to 1 level, empties
        // the cloud folder, and rewrites gamestate.sav with zero funds.
        Answer("THIS WILL DESTROY", false);
        Assert.Equal(500, State.Funds);

        Tap("Button Reset Game");
        Answer("THIS WILL DESTROY");
        EngineLoop.RunFrame();
        Assert.Equal(0, State.Funds);
        Assert.Equal(1, State.m_progressControllerState["0"].m_numberOwned);
        Assert.Empty(Directory.GetFiles(Path.Combine(m_dataPath, "cloud"), "*", SearchOption.AllDirectories));
        Assert.Equal(0, GameUtils.Binarizer.FromBinaryBytes<ProgressGameBase.State>(File.ReadAllBytes(Path.Combine(m_dataPath, "gamestate.sav"))).Funds);
    }
}
