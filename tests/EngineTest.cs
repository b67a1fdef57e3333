using System;
using UnityEngine;
using Xunit;

// The engine stand-in and the game keep static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Base of every test: a fresh engine (objects, scenes, prefabs, prefs, time, input).</summary>
public abstract class EngineTest
{
    protected EngineTest()
    {
        EngineHost.PrefsFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-prefs-" + Environment.ProcessId);
        EngineHost.Reset();
    }
}
