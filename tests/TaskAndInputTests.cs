using System.Linq;
using NodeCanvas.DialogueTrees;
using NodeCanvas.Tasks.Actions;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class TaskAndInputTests : SceneTest
{
    // a camera 10 above the origin, looking down
    private static void TopCamera()
    {
        // The MainCamera tag lets Camera.main, and so the click components, use this camera.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 10, 0);
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
    }

    [Fact]
    public void StandoffTasksFacePlayerAndSetClampedSpeeds()
    {
        var arena = new Arena();
        var enemy = Object.Instantiate(arena.EnemyPrefab, new Vector3(0, 0, 3), Quaternion.identity).GetComponent<EnemyController>();
        var neighbour = Object.Instantiate(arena.EnemyPrefab, new Vector3(-0.5f, 0, 3), Quaternion.identity);
        Frames(10);
        // A yaw of 180 means the enemy has turned to face -z after ten frames.
        Assert.Equal(180, enemy.transform.eulerAngles.y, 1);
        Assert.Equal(3, enemy.DistanceToPlayer, 3);

        // run beyond SwitchToRunGapToIdeal, walk in the middle, smoothed near both edges
        var fb = new StandoffMoveFB { IdealDistance = 3, SwitchToRunGapToIdeal = 2, SmoothRange = 0.2f, FBSpeed = 0f };
        // Each pair is (distance, expected speed) with ideal 3 and gap 2. Beyond 5 it runs at 2,
        // between the edges it walks at 1, and within 0.2 of an edge it is halfway, e.g. 3.2 gives
        // 0.5 and 4.9 gives 1.75. Closer than ideal mirrors this with negative speeds.
        foreach (var (distance, speed) in new[] { (6f, 2f), (3.2f, 0.5f), (4f, 1f), (4.9f, 1.75f), (0f, -2f), (2.8f, -0.5f), (2f, -1f), (1.1f, -1.75f) })
        {
            fb.DistanceToPlayer = distance;
            fb.Run();
            Assert.Equal(speed, fb.FBSpeed.value, 3);
        }
        fb.DistanceToPlayer = enemy.DistanceToPlayer;
        fb.Run();
        // Task output lies in -2..2, so adding 5 always exceeds 2, and the animator parameter is
        // expected to be clamped to 2.
        enemy.FBSpeed = fb.FBSpeed.value + 5;
        Assert.Equal(2, enemy.GetComponent<Animator>().GetFloat(Animator.StringToHash("FBSpeed")));

        // the neighbour on the right: steer left, away from it; none near: back to 0
        var lr = new StandoffMoveLR
        {
            RepelDistance = 0.5f, RepelCoefficient = 1, DistanceToPlayer = enemy.DistanceToPlayer, EnemyTag = "Enemy",
            SelfObject = enemy.gameObject, LRSpeed = 0f, SpeedChangeSmoothTime = 0.2f
        };
        // Thirty runs let the smoothed speed settle on its target.
        for (var i = 0; i < 30; i++) lr.Run();
        Assert.Equal(-2 / 3f, lr.LRSpeed.value, 2);
        neighbour.transform.position = new Vector3(-5, 0, 3);
        for (var i = 0; i < 30; i++) lr.Run();
        Assert.Equal(0, lr.LRSpeed.value, 2);
        // -3 is below the range, and the animator parameter is expected to be clamped to -1.
        enemy.LRSpeed = -3;
        Assert.Equal(-1, enemy.GetComponent<Animator>().GetFloat(Animator.StringToHash("LRSpeed")));
    }

    [Fact]
    public void ClickMovesTheAgentToTheHitPointAndAClickOnNothingDoesNot()
    {
        TopCamera();
        new GameObject("Ground").AddComponent<BoxCollider>().size = new Vector3(4, 0, 4);
        var mover = new GameObject("Mover");
        var agent = mover.AddComponent<NavMeshAgent>();
        mover.AddComponent<ClickToMove>();
        // One frame first so the components start before any input arrives.
        Frames(1);
        var camera = Camera.main;
        StandIn.PressMouse(camera.WorldToScreenPoint(new Vector3(1, 0, -1.5f)));
        Frames(1);
        Assert.Equal(1, agent.destination.x, 3);
        Assert.Equal(-1.5f, agent.destination.z, 3);

        // The screen corner is expected to miss the 4 by 4 ground, so the destination keeps its
        // last z.
        StandIn.PressMouse(Vector3.zero);
        Frames(1);
        Assert.Equal(-1.5f, agent.destination.z, 3);
    }

    [Fact]
    public void ClickStartsTheDialogueAndItsEndShowsTheObjectAgain()
    {
        TopCamera();
        var dialogue = new GameObject("Dialogue").AddComponent<DialogueTreeController>();
        var clickable = new GameObject("Clickable");
        clickable.AddComponent<BoxCollider>();
        clickable.AddComponent<ClickToStartDialogue>().dialogueController = dialogue;
        Frames(1);
        StandIn.PressMouse(Camera.main.WorldToScreenPoint(Vector3.zero));
        Frames(1);
        Assert.False(clickable.activeSelf);
        Assert.True(dialogue.isRunning);
        // Ending the dialogue is what makes the hidden object active again.
        dialogue.EndDialogue(true);
        Assert.True(clickable.activeSelf);
    }

    [Fact]
    public void ProbeLogsNormalizedTimeOnlyInAtk2()
    {
        var character = new GameObject("Character");
        var animator = character.AddComponent<Animator>();
        // Clip length 2 with the default 0.1 frame step advances normalized time by 0.05 per
        // frame.
        animator.States["Atk2"] = ("Atk2", new AnimationClip { length = 2 });
        animator.States["Idle"] = ("Idle", new AnimationClip { length = 2 });
        character.AddComponent<CharacterTest>();
        Assert.Equal("", Logged(() => Frames(1)));
        animator.Play("Atk2");
        var logged = Logged(() => Frames(3)).Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Select(float.Parse);
        // Rounding absorbs float drift. The first value is 0, so each frame logs before the state
        // advances.
        Assert.Equal(new[] { 0f, 0.05f, 0.1f }, logged.Select(t => (float)System.Math.Round(t, 3)));
        animator.Play("Idle");
        Assert.Equal("", Logged(() => Frames(3)));
    }
}
