using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine, game list and persistentDataPath, and helpers that step
/// frames and press keys the way a player would. An error or exception the engine logs fails the
/// test.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string dataPath;
    protected readonly StringWriter log = new StringWriter();
    protected static StringWriter errors = new StringWriter();
    readonly TextWriter stdout = Console.Out, stderr = Console.Error;

    protected SceneTest()
    {
        errors = new StringWriter();
        Engine.Reset();
        Console.SetOut(log);
        Console.SetError(errors);
        dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        UnityEngine.Random.InitState(1);
        SaveLoad.savedGames = new List<Game>();
        Game.current = null;
    }

    public virtual void Dispose()
    {
        string logged = errors.ToString();
        Engine.Reset();
        Console.SetOut(stdout);
        Console.SetError(stderr);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", null);
        if (Directory.Exists(dataPath))
            Directory.Delete(dataPath, true);
        Assert.True(logged == "", "the engine logged:\n" + logged);
    }

    /// <summary>Registers a scene; SceneLoader.LoadIntoScene or SceneManager.LoadScene builds it.</summary>
    protected static void Scene(string name, Action build)
    {
        Engine.RegisterScene(name, build);
    }

    /// <summary>Goes to a scene through the game's SceneLoader and steps the frame that loads it.</summary>
    protected static void Load(string name)
    {
        World.EnsureLoader();
        SceneLoader.Instance.LoadIntoScene(name);
        Engine.Step();
    }

    protected static string ActiveScene
    {
        get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }
    }

    protected static void Step(int frames = 1)
    {
        for (int i = 0; i < frames; i++)
            Engine.Step();
    }

    protected static void Seconds(float seconds)
    {
        Step((int)Math.Round(seconds * 60));
    }

    /// <summary>Steps until the condition holds; fails after the given number of frames.</summary>
    protected static void StepUntil(Func<bool> condition, int maxFrames = 6000)
    {
        for (int i = 0; i < maxFrames && !condition(); i++)
            Engine.Step();
        Assert.True(condition(), "condition not reached in " + maxFrames + " frames\n" + errors);
    }

    /// <summary>Holds a key for one frame, then releases it.</summary>
    protected static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Engine.Step();
        Input.SetKey(key, false);
        Engine.Step();
    }

    protected static void Hold(KeyCode key, int frames)
    {
        Input.SetKey(key, true);
        Step(frames);
        Input.SetKey(key, false);
    }

    /// <summary>Presses Z until no line is showing: the first Z shows the rest of a line being
    /// typed, the next one dismisses it. Returns the lines seen.</summary>
    protected static List<string> ReadAll(World w)
    {
        return ReadAll(w.Line);
    }

    /// <summary>Waits for the next line to show, then reads it and any that follow.</summary>
    protected static List<string> ReadNext(UnityEngine.UI.Text line)
    {
        StepUntil(() => DialogueText.Instance.showingText, 600);
        return ReadAll(line);
    }

    protected static List<string> ReadAll(UnityEngine.UI.Text line, int maxLines = 40)
    {
        List<string> lines = new List<string>();
        for (int i = 0; i < maxLines * 3 && DialogueText.Instance.showingText; i++)
        {
            if (!DialogueText.Instance.printingText)
                lines.Add(line.text);
            Press(KeyCode.Z);
            Step();
        }
        Assert.False(DialogueText.Instance.showingText, "text still showing");
        return lines;
    }

    /// <summary>Steps a scene that runs by itself, pressing Z through each line it shows, until it
    /// is done. Returns the lines seen.</summary>
    protected static List<string> PlayThrough(UnityEngine.UI.Text line, Func<bool> done, int maxFrames = 12000)
    {
        List<string> lines = new List<string>();
        for (int i = 0; i < maxFrames && !done(); i++)
        {
            if (DialogueText.Instance.showingText)
            {
                if (!DialogueText.Instance.printingText)
                    lines.Add(line.text);
                Press(KeyCode.Z);
            }
            else
                Step();
        }
        Assert.True(done(), "scene not done; lines seen:\n" + string.Join("\n", lines) + "\n" + errors);
        return lines;
    }
}
