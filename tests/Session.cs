using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine and GameEvents are static: one session at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A host started at Intro, driven by its own commands as a player types them.</summary>
public abstract class Session
{
    readonly StringWriter output = new StringWriter();
    protected readonly Host host;

    protected Session() => host = new Host(output);

    protected string Printed => output.ToString();

    protected void Run(params string[] commands)
    {
        foreach (string command in commands)
            host.Execute(command);
    }

    /// <summary>Runs frames until the host prints the text, at most for the given seconds, doing eachFrame before each.</summary>
    protected bool RunUntil(string text, float seconds, Action eachFrame = null)
    {
        int from = Printed.Length;
        for (int i = 0; i < seconds / Time.deltaTime && !Printed.Substring(from).Contains(text); i++)
        {
            eachFrame?.Invoke();
            Run("wait 0.02");
        }
        return Printed.Substring(from).Contains(text);
    }

    protected static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    protected static Vector3 At(string name) => GameObject.Find(name).transform.position;

    /// <summary>Menu, Play, skip the prologue, and wait out the player's fade-in.</summary>
    protected void StartGame() => Run("click Play", "wait 0.2", "press <Keyboard>/escape", "wait 1.6");

    /// <summary>Steers the player onto the object until the text is printed; the player then stops.</summary>
    protected bool WalkInto(string name, string text, float seconds = 30)
    {
        bool reached = RunUntil(text, seconds, () =>
        {
            Vector3 gap = At(name) - At("Player");
            // A contact that did not count (ghost mode) lasts until the player steps off and back on.
            if (Mathf.Abs(gap.x) < 0.79f && Mathf.Abs(gap.y) < 0.79f)
                gap = gap * -1;
            Run($"move {gap.x} {gap.y}");
        });
        Run("move 0 0");
        return reached;
    }

    /// <summary>Walks into Hole1 and waits out the fall, respawn and fade-in.</summary>
    protected void FallIntoHole()
    {
        Assert.True(WalkInto("Hole1", "event FallingIntoTheHole"));
        Run("wait 3.6");
    }

    protected int Count(string text) => Printed.Split('\n').Count(line => line.Trim() == text);
}
