/*
 * Binds a graph item to a sine-producing component's method, runs the engine for a quarter second,
 * then checks the sampled points and the movement events raised by the graphs core. The core's
 * graph list and its event are static, so the test clears the list first and removes its handler
 * in finally.
 */
using System;
using System.Collections.Generic;
using DebugGraphs;
using UnityEngine;
using Xunit;

public class DebugGraphsTests : EngineTest
{
    [Fact]
    public void BoundItemSamplesOneValuePerFixedStepAndMoves()
    {
        DebugGraphsCore.ClearGraphicsList();
        var moves = new List<Vector2>();
        DebugGraphsCore.Movement onMove = speed => moves.Add(speed);
        DebugGraphsCore.MovementEvent += onMove;
        try
        {
            var go = new GameObject("Graphs");
            go.SetActive(false);
            var sin = go.AddComponent<GenerateSinTest>();
            var graphs = go.AddComponent<DebugGraphsComponent>();
            graphs.multiplierX = 2f;
            graphs.graphsList[0].go = go;
            graphs.graphsList[0].component = sin;
            graphs.graphsList[0].methodName = "GetSinValue";
            graphs.graphsList[0].multiplierY = 0.5f;
            graphs.graphsList[0].offsetY = 10f;
            // A second item with no target, whose graph is expected to hold only zeros.
            graphs.graphsList.Add(new DebugGraphItem());
            go.SetActive(true);
            // Enabling the component sets its hide flags to NotEditable, and disabling it at the
            // end resets them to None.
            Assert.Equal(HideFlags.NotEditable, graphs.hideFlags);

            EngineLoop.Run(0.25f);

            Assert.Equal(2, DebugGraphsCore.Count());
            DebugGraph bound = DebugGraphsCore.GetGraph(0), unbound = DebugGraphsCore.GetGraph(1);
            Assert.True(bound.GetValuesCount() >= 5);
            // One movement event is raised for each sampled value.
            Assert.Equal(bound.GetValuesCount(), moves.Count);
            for (int i = 0; i < bound.GetValuesCount(); i++)
            {
                Vector2 v = bound.GetValue(i);
                // Each point's y is sin(x / multiplierX) * 100, scaled by multiplierY and shifted
                // by offsetY; at x = 2 that is sin(1) * 100 * 0.5 + 10 ≈ 52.07.
                Assert.Equal(Math.Sin(v.x / 2f) * 100 * 0.5 + 10, v.y, 3);
                Assert.Equal(0f, unbound.GetValue(i).y);
            }
            // The first movement's x is one fixed step stretched by multiplierX.
            Assert.Equal(Time.fixedDeltaTime * 2f, moves[0].x, 5);

            go.SetActive(false);
            Assert.Equal(HideFlags.None, graphs.hideFlags);
        }
        finally
        {
            DebugGraphsCore.MovementEvent -= onMove;
        }
    }
}
