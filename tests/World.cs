using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Shared set-up: a fresh scene each test, advanced by frames of the example's frame time.</summary>
public abstract class World
{
    protected World()
    {
        PlayerLoop.Clear();
        Random.InitState(1);
    }

    protected static void Run(float seconds)
    {
        int frames = System.Math.Max(1, (int)System.Math.Round(seconds / 0.02f));
        for (int i = 0; i < frames; i++) PlayerLoop.Step(0.02f);
    }
}
