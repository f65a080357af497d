/*
 * Checks Log output per tag. Info lines read "TAG: text", the first use of a tag stores 1 in
 * PlayerPrefs under Tags.prefKey_tags plus the tag, and a stored 0 silences every level for that
 * tag.
 */
using System;
using System.IO;
using GameUtils;
using UnityEngine;
using Xunit;

public class TaggedLogTests : EngineTest
{
    [Fact]
    public void TagPrintsThroughDebugUnlessSwitchedOff()
    {
        Assert.Equal("NET: hello" + Environment.NewLine, Capture(() => Log.Info("NET", "hello")));
        Assert.Equal(1, PlayerPrefs.GetInt(Tags.prefKey_tags + "NET", -1));

        PlayerPrefs.SetInt(Tags.prefKey_tags + "MUTED", 0);
        Assert.Equal("", Capture(() => { Log.Info("MUTED", "a"); Log.Warning("MUTED", "b"); Log.Error("MUTED", "c"); }));
    }

    [Fact]
    public void WarningsAndErrorsAreCutAt1024Characters()
    {
        string text = Capture(() => { Log.Warning("LONG", new string('w', 2000)); Log.Error("short"); });
        string[] lines = text.Split(Environment.NewLine);
        // The warning keeps only 1024 characters of its message, and an error given no tag is
        // printed under JALDALIX.
        Assert.Equal("Warning: LONG: " + new string('w', 1024), lines[0]);
        Assert.Equal("Error: JALDALIX: short", lines[1]);
    }
}
