// The README's example: GameUtils' worker threads and LRU cache and the debug graphs, run on the numbers given.
using System;
using System.IO;
using System.Threading;
using DebugGraphs;
using GameUtils;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		int[] numbers = new int[args.Length];
		// No arguments, or any one that is not an int, gives the usage line and exit code 1.
		bool valid = args.Length > 0;
		for (int i = 0; i < args.Length; i++)
		{
			valid &= int.TryParse(args[i], out numbers[i]);
		}
		if (!valid)
		{
			Console.WriteLine("usage: dotnet run --project example -- NUMBER [NUMBER ...]");
			return 1;
		}

		ThreadManager workers = new ThreadManager(2, ThreadPriority.Normal);
		int total = 0, done = 0;
		workers.Start();
		foreach (int n in numbers)
		{
			// Two workers run these jobs at once, hence the Interlocked calls; arguments 2 and 3
			// give a sum of 4 + 9 = 13.
			workers.QueueJob(context => { Interlocked.Add(ref total, (int)context * (int)context); Interlocked.Increment(ref done); }, n);
		}
		// Polls until every job has counted itself done, so total is complete before Stop and the
		// print.
		while (Volatile.Read(ref done) < numbers.Length)
		{
			Thread.Sleep(1);
		}
		workers.Stop();
		Console.WriteLine("Worker threads: sum of squares " + total);

		// A fresh folder for each run under the temp path, deleted again once the items are read
		// back.
		string folder = Path.Combine(Path.GetTempPath(), "lru-example-" + Guid.NewGuid().ToString("N"));
		LRUCache<Tile> cache = new LRUCache<Tile>(2, 1, false, folder);
		uint[] handles = new uint[numbers.Length];
		for (int i = 0; i < numbers.Length; i++)
		{
			handles[i] = cache.AddItem(new Tile { m_depth = (uint)numbers[i] });
		}
		foreach (uint handle in handles)
		{
			Console.WriteLine("LRU cache: item " + handle + " depth " + cache.GetItem(handle).m_depth);
		}
		if (Directory.Exists(folder))
		{
			Directory.Delete(folder, true);
		}

		new GameObject("Graphs").AddComponent<DebugGraphsTest>();
		// Runs one second of frames so the DebugGraphsTest component can put values into the
		// graphs read below.
		EngineLoop.Run(1f);
		for (int i = 0; i < DebugGraphsCore.Count(); i++)
		{
			DebugGraph graph = DebugGraphsCore.GetGraph(i);
			Console.WriteLine("Debug graph " + graph.signature + ": " + graph.GetValuesCount() + " values, last " + graph.GetValue(graph.GetValuesCount() - 1));
		}
		return 0;
	}
}
