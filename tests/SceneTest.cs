using System;
using System.IO;
using UnityEngine;
using Xunit;

// the stand-in's scene is static: one test at a time, each on an empty scene
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest
{
    protected SceneTest()
    {
        // Each test starts on an empty scene, since the scene is static.
        StandIn.ClearScene();
    }

    protected static void Frames(int count, float deltaTime = 0.1f)
    {
        // With the default 0.1 s, ten frames make one second.
        for (var i = 0; i < count; i++) StandIn.RunFrame(deltaTime);
    }

    protected static AttackInfo Hit(float damage, int interruptionLevel = 1, ReactionType reaction = ReactionType.Left)
    {
        return new AttackInfo { Damage = damage, InterruptionLevel = interruptionLevel, Reaction = reaction };
    }

    // what Debug.Log prints while the action runs
    protected static string Logged(Action action)
    {
        var standardOut = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            // The finally block restores the console even if the action throws.
            Console.SetOut(standardOut);
        }
        return log.ToString();
    }
}
