/*
 * Checks Currency's formatting of fixed amounts, then drives a Counter component through the
 * engine loop until its label reaches the target. The counter test reuses one component for three
 * runs (forward, reversed and delayed) and changes only its public fields between StartCounting
 * calls.
 */
using System.Text;
using UnityEngine;
using Xunit;

public class CurrencyTests : EngineTest
{
    [Fact]
    public void DenominationsAndPlaces()
    {
        Assert.Equal("$123,456,789", Currency.FormatCurrency(123456789));
        // The full-figure form carries no denomination word, while scaled values return their word
        // separately from the number.
        Assert.Equal("", Currency.GetDenomination(123456789));
        Assert.Equal("$1.235", Currency.Value(1234567890));
        Assert.Equal("Billion", Currency.GetDenomination(1234567890));
        Assert.Equal("123.46", Currency.Value(123456789012, false, 5, 3));
        Assert.Equal("Million", Currency.GetDenomination(1234567, 2));
        Assert.Equal("$0.50", Currency.Value(0.5));

        var sb = new StringBuilder();
        // This variant appends to the builder passed by ref and joins the value and the word with
        // a space.
        Currency.Value8PlacesAndDenominationThreshold2(2500000, isDollars: false, ref sb);
        Assert.Equal("2.500 Million", sb.ToString());
    }

    [Fact]
    public void CounterCountsItsLabelToTheTarget()
    {
        var go = new GameObject("Counter");
        // The object stays inactive while both components are added and is activated once they are
        // in place.
        go.SetActive(false);
        go.AddComponent<UILabel>().text = "0";
        Counter counter = go.AddComponent<Counter>();
        go.SetActive(true);
        counter.m_durationSeconds = 0.3;
        counter.m_counterTarget = 1500;
        var seen = new System.Collections.Generic.List<string>();
        counter.StartCounting();
        // Steps 20 ms at a time, for at most 30 steps, until the counter stops running; a 0.3 s
        // count should take about 15 steps.
        for (int i = 0; i < 30 && counter.m_running; i++)
        {
            EngineLoop.Run(0.02f);
            seen.Add(go.GetComponent<UILabel>().text);
        }
        Assert.False(counter.m_running);
        Assert.Equal("1,500", go.GetComponent<UILabel>().text);
        // The intermediate labels show that the count was animated rather than set straight to
        // 1500.
        Assert.True(seen.Count > 3 && seen[1] != "1,500");

        counter.m_countDirection = Counter.CountDirection.Reverse;
        counter.m_counterStart = 200;
        counter.StartCounting();
        EngineLoop.Run(0.5f);
        Assert.False(counter.m_running);
        Assert.Equal("200", go.GetComponent<UILabel>().text);

        counter.m_countDirection = Counter.CountDirection.Default;
        counter.m_delay = 1;
        counter.m_durationSeconds = 1;
        counter.StartCounting();
        // With a 1 s delay and a 1 s duration, the count is still running after 1.3 s, and one
        // more second takes it past 2 s and finishes it.
        EngineLoop.Run(1.3f);
        Assert.True(counter.m_running);
        EngineLoop.Run(1f);
        Assert.Equal("1,500", go.GetComponent<UILabel>().text);
    }
}
