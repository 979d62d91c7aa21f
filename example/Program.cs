/*
 * Runs a two-wave arena one frame at a time with a frame time of 1/30 s. It prints notices,
 * changes in player health, each death and each start of bullet time. It returns 0 once the resume
 * button goes inactive, or 1 if that has not happened after 120 s of game time. After printing,
 * each frame drives every enemy's standoff tasks and starts its attacks, then drives the player.
 * Per-enemy task pairs and the set of dead enemies persist across frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NodeCanvas.Tasks.Actions;
using UnityEngine;

// the start: loads the arena and plays it at 30 frames a second, doing the host's part: the behaviour
// tree's (standoff movement, attacks) and the player's (a strike a second, a dodge, stepping onto orbs)
const float FrameTime = 1 / 30f;
var arena = new Arena(2, 2);
var strike = Arena.Stats(25, ReactionType.Left, 1, 0);
// The tasks are kept per enemy because ActionTask.Run calls OnExecute on the first run and
// OnUpdate on later ones, so new tasks each frame would keep restarting.
var tasks = new Dictionary<EnemyController, (StandoffMoveFB FB, StandoffMoveLR LR)>();
var dead = new HashSet<GameObject>();
// Health starts at 0, so the first frame prints the player's starting 100. nextStrike starts at 1,
// so the first strike comes at 1 s.
float time = 0, nextStrike = 1, health = 0;
float noticeAlpha = 0;
var attacks = 0;
var bulletTime = false;
EnemyController dodged = null;

void Print(string line) => Console.WriteLine($"{time,6:F1}s  {line}");

while (true)
{
    StandIn.RunFrame(FrameTime);
    // Time.deltaTime is already scaled by Time.timeScale in RunFrame, so time follows game time,
    // not real frames.
    time += Time.deltaTime;

    // what the run shows
    if (arena.NoticeText.color.a > noticeAlpha) Print($"notice: {arena.NoticeText.text}");
    noticeAlpha = arena.NoticeText.color.a;
    if (arena.PlayerAttributes.Health != health) Print($"player health: {arena.PlayerAttributes.Health}");
    health = arena.PlayerAttributes.Health;
    foreach (var enemy in GameObject.FindGameObjectsWithTag("Enemy"))
    {
        // Adding to the dead set returns true only the first time, so each death prints once.
        if (enemy.GetComponent<EnemyController>().CurrentState == EnemyController.EnemyActionState.Dead && dead.Add(enemy)) Print($"{enemy.name} died");
    }
    var anyInBulletTime = arena.EnemiesManager.EnemyControllers.Any(e => e.InBulletTime);
    if (anyInBulletTime && !bulletTime) Print("bullet time");
    bulletTime = anyInBulletTime;
    if (!arena.ResumeButton.activeSelf)
    {
        Print("the game has ended");
        return 0;
    }
    if (time > 120)
    {
        Print("the game has not ended after 120 s");
        return 1;
    }

    // the behaviour tree, for each living enemy
    foreach (var enemy in arena.EnemiesManager.EnemyControllers)
    {
        var attributes = enemy.GetComponent<EnemyAttributes>();
        if (!tasks.TryGetValue(enemy, out var task))
        {
            tasks[enemy] = task = (new StandoffMoveFB { SmoothRange = 0.2f },
                new StandoffMoveLR { EnemyTag = "Enemy", SelfObject = enemy.gameObject, SpeedChangeSmoothTime = 0.3f });
        }
        (task.FB.IdealDistance, task.FB.DistanceToPlayer, task.FB.SwitchToRunGapToIdeal, task.FB.FBSpeed) =
            (enemy.IdealStandoffDistance, enemy.DistanceToPlayer, attributes.SwitchToRunGapToIdeal, enemy.FBSpeed);
        task.FB.Run();
        enemy.FBSpeed = task.FB.FBSpeed.value;
        (task.LR.RepelDistance, task.LR.RepelCoefficient, task.LR.DistanceToPlayer, task.LR.LRSpeed) =
            (attributes.RepelDistance, attributes.RepelCoefficient, enemy.DistanceToPlayer, enemy.LRSpeed);
        task.LR.Run();
        enemy.LRSpeed = task.LR.LRSpeed.value;

        // The cooldown counts down every frame, even outside Standoff, and resets to
        // AttackCoolDown (2) at each attack.
        enemy.AttackCoolDownTimer -= Time.deltaTime;
        if (enemy.AggressionToken && enemy.CurrentState == EnemyController.EnemyActionState.Standoff && enemy.AttackCoolDownTimer <= 0)
        {
            enemy.NormalAttack();
            enemy.AttackCoolDownTimer = attributes.AttackCoolDown;
            // The second attack of the whole run picks the enemy that the player will dodge.
            if (++attacks == 2) dodged = enemy;
        }
    }

    // the player: dodges the second attack, steps onto orbs, strikes the nearest enemy once a second
    if (dodged && dodged.CurrentState != EnemyController.EnemyActionState.Attack) dodged = null;
    arena.PlayerController.CurrentState = dodged ? PlayerController.ActionState.Dodge : PlayerController.ActionState.Normal;
    var orb = UnityEngine.Object.FindAnyObjectByType<HealthOrb>();
    // The player is moved onto any orb to collect it, and back to the origin when no orb exists.
    arena.Player.transform.position = orb ? orb.transform.position : Vector3.zero;
    if (time >= nextStrike)
    {
        // Adding 1 instead of setting time + 1 keeps the strikes on whole seconds, with no drift
        // from frame rounding.
        nextStrike += 1;
        // When there is no enemy, FirstOrDefault gives null and ?. skips the strike.
        arena.EnemiesManager.EnemyControllers.OrderBy(e => e.DistanceToPlayer).FirstOrDefault()
            ?.ReceiveAttack(AttackInfo.AttackStatsToInfo(strike, arena.Player));
    }
}
