/*
 * Runs the console Program.Main with scripted commands by swapping Console.In and Console.Out. A
 * finally block restores both even when Main throws. The test then checks the captured text and
 * the save file the run leaves behind.
 */
using System;
using System.IO;
using Xunit;

public class PlayerTests : EngineTest
{
    static string Play(string commands)
    {
        TextReader input = Console.In;
        TextWriter output = Console.Out;
        var captured = new StringWriter();
        Console.SetIn(new StringReader(commands));
        Console.SetOut(captured);
        try
        {
            Program.Main();
        }
        finally
        {
            Console.SetIn(input);
            Console.SetOut(output);
        }
        return captured.ToString();
    }

    [Fact]
    public void CommandsWorkAMineAndShowItsLabels()
    {
        // Commands are separated by newlines. The unknown target and the unknown verb each print a
        // message, and the run carries on.
        string output = Play("wait 0.2\ntap prefab_Asset_Container_virtualCoin/Button Work\nwait 1.3\nshow Funds\ntap Nowhere\nfly\n");

        Assert.Contains("UI Root/MainScreen/Funds/Label Funds: $5", output);
        Assert.Contains("nothing at Nowhere", output);
        Assert.Contains("unknown command: fly", output);
        Assert.True(File.Exists(Path.Combine(m_dataPath, "gamestate.sav")));
    }
}
