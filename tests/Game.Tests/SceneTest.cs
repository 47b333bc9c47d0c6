using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine and a fresh persistentDataPath, and helpers that step frames
/// and press keys the way a player would.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string dataPath;

    protected SceneTest()
    {
        Engine.Reset();
        dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        UnityEngine.Random.InitState(1);
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", null);
        if (Directory.Exists(dataPath))
            Directory.Delete(dataPath, true);
    }

    protected static void Step(int frames = 1)
    {
        for (int i = 0; i < frames; i++)
            Engine.Step();
    }

    /// <summary>Steps until the condition holds; fails after the given number of frames.</summary>
    protected static void StepUntil(Func<bool> condition, int maxFrames = 6000)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (condition())
                return;
            Engine.Step();
        }
        Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
    }

    /// <summary>Holds a key for one frame, then releases it.</summary>
    protected static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Engine.Step();
        Input.SetKey(key, false);
        Engine.Step();
    }
}
