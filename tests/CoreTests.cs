using System.Collections.Generic;
using System.Reflection;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

public class CoreTests : SceneTest
{
    [Fact]
    public void TrainingModeIsPickedByValueAndKeptOutOfRange()
    {
        var controller = new GameObject("Training").AddComponent<EnemyTrainingModeController>();
        var modes = new[]
        {
            EnemyTrainingModeController.TrainingMode.Idle, EnemyTrainingModeController.TrainingMode.AngerTest,
            EnemyTrainingModeController.TrainingMode.NormalAttack, EnemyTrainingModeController.TrainingMode.HeavyAttack,
            EnemyTrainingModeController.TrainingMode.JumpHeavyAttack
        };
        for (var value = 0; value < modes.Length; value++)
        {
            controller.SetModeByValue(value);
            Assert.Equal(modes[value], controller.CurrentMode);
        }
        // 5 is past the last of the five modes and still gives JumpHeavyAttack.
        controller.SetModeByValue(5);
        Assert.Equal(EnemyTrainingModeController.TrainingMode.JumpHeavyAttack, controller.CurrentMode);
    }

    [Fact]
    public void NoticeShowsAtFullAlphaThenFades()
    {
        var arena = new Arena();
        Frames(1);
        // The notice starts transparent, reaches alpha 1 within 19 frames of SendNotice and drops
        // below 0.01 within 30 more.
        Assert.Equal(0, arena.NoticeText.color.a);
        arena.Player.GetComponent<PlayerHUDController>().SendNotice("Hello");
        Assert.Equal("Hello", arena.NoticeText.text);
        Frames(19);
        Assert.Equal(1, arena.NoticeText.color.a);
        Frames(30);
        Assert.True(arena.NoticeText.color.a < 0.01f);
    }

    [Fact]
    public void GamePausesResumesAndEndsForGood()
    {
        var arena = new Arena();
        var gameMode = arena.GameMode;
        gameMode.PauseOnStart = true;
        void AssertPaused(bool paused)
        {
            Assert.Equal(paused ? 0 : 1, Time.timeScale);
            Assert.Equal(paused, arena.PauseMenu.activeSelf);
            Assert.Equal(paused, Cursor.visible);
            Assert.Equal(paused ? CursorLockMode.None : CursorLockMode.Locked, Cursor.lockState);
        }

        // PauseOnStart leaves the first frame running and pauses by the fourth; paused means time
        // scale 0, the pause menu shown and the cursor visible and unlocked.
        Frames(1);
        AssertPaused(false);
        Frames(3);
        AssertPaused(true);
        gameMode.TriggerPause();
        AssertPaused(false);
        gameMode.TriggerPause();
        AssertPaused(true);
        gameMode.ResumeButtonPressed();
        AssertPaused(false);

        // After GameEnd, a resume press and a toggle still leave the game paused with the resume
        // button hidden.
        gameMode.GameEnd();
        gameMode.ResumeButtonPressed();
        gameMode.TriggerPause();
        AssertPaused(true);
        Assert.False(arena.ResumeButton.activeSelf);
    }

    [Fact]
    public void DataBindSetsAndLogsAndWaitActionStartsOver()
    {
        var example = new GameObject("DataBind").AddComponent<DataBindExample>();
        Assert.Contains("Property value set to: 2.5", Logged(() => example.myFloat = 2.5f));
        Assert.Equal(2.5f, example.myFloat);

        var statuses = new List<Status>();
        for (var i = 0; i < 5; i++)
        {
            StandIn.RunFrame(0.1f);
            statuses.Add(example.WaitAction(0.25f));
        }
        Assert.Equal(new[] { Status.Running, Status.Running, Status.Running, Status.Success, Status.Running }, statuses);
    }

    // two clones of the enemy prefab: each its own list and its own children
    [Fact]
    public void ClonesOwnTheirListsAndChildren()
    {
        var arena = new Arena(2);
        Frames(1);
        var enemies = arena.EnemiesManager.EnemyControllers;
        // The list is private, so reflection reads it; one hit adds one entry to the hit enemy's
        // list only.
        var list = typeof(EnemyUIController).GetField("_damageIndicatorObjects", BindingFlags.Instance | BindingFlags.NonPublic);
        enemies[0].ReceiveAttack(Hit(10));
        Assert.Single((List<GameObject>)list.GetValue(enemies[0].GetComponent<EnemyUIController>()));
        Assert.Empty((List<GameObject>)list.GetValue(enemies[1].GetComponent<EnemyUIController>()));

        var healthBarPosition = enemies[1].GetComponent<EnemyUIController>().HealthBarPosition;
        // Moving the clone's root to (5, 0, 5) puts its HealthBarPosition child at (5, 2, 5).
        Assert.Same(enemies[1].transform, healthBarPosition.parent);
        enemies[1].transform.position = new Vector3(5, 0, 5);
        Assert.Equal(new Vector3(5, 2, 5), healthBarPosition.position);
    }
}
