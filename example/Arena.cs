/*
 * Builds the arena scene in code and keeps handles to the parts that Program reads and drives: a
 * main camera, the player with health, controller and notice HUD, a game-mode object holding the
 * pause menu, three UI pools with their prefabs, a health-orb prefab, an enemy prefab and an
 * enemies manager. The prefabs are made first and then handed by reference to the pools and the
 * manager. The orb prefab is built before the enemy prefab because every enemy carries it as its
 * drop on death. Private serialized fields are written through StandIn.SetField. Tags and layer
 * names are repeated as plain strings, so each matching pair, such as the "Enemy" tag, must be
 * changed together.
 */
using System.Collections.Generic;
using System.Linq;
using NodeCanvas.BehaviourTrees;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// the arena scene, as a Unity scene file would hold it, built in code: used by the start and the tests
public class Arena
{
    public readonly GameObject Player;
    public readonly PlayerController PlayerController;
    public readonly PlayerAttributes PlayerAttributes;
    public readonly TMP_Text NoticeText;
    public readonly GameMode GameMode;
    public readonly GameObject PauseMenu;
    public readonly GameObject ResumeButton;
    public readonly EnemiesManager EnemiesManager;
    public readonly GameObject EnemyPrefab;
    public readonly GameObject HealthOrbPrefab;

    /// <summary>
    /// Each value becomes one entry of EnemiesManager.Waves, in order; Program passes (2, 2), which
    /// gives two waves, and no arguments gives an empty wave list.
    /// </summary>
    public Arena(params int[] waves)
    {
        // The MainCamera tag is how Camera.main finds this object; without it, RunFrame would skip
        // mouse clicks and treat every renderer as unseen.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        // The camera sits above and behind the spawn area, whose markers lie at z 2 and 2.5, and
        // looks toward it.
        camera.transform.position = new Vector3(0, 8, -8);
        camera.transform.LookAt(new Vector3(0, 0, 2));

        // the player and its HUD
        var hud = new GameObject("Notice");
        // Program watches this text's alpha and prints the notice whenever the alpha rises.
        NoticeText = hud.AddComponent<TMP_Text>();
        var noticeWidget = hud.AddComponent<NoticeWidget>();
        noticeWidget.TimeToStartFadeOut = 2;
        noticeWidget.FadeOutSmoothTime = 0.3f;

        // The "Player" layer name must match EnemyController.PlayerLayerName set in MakeEnemy, and
        // the tag must match the orb's and the enemy's PlayerTag.
        Player = new GameObject("Player") { tag = "Player", layer = LayerMask.NameToLayer("Player") };
        Player.AddComponent<CharacterController>();
        PlayerAttributes = Player.AddComponent<PlayerAttributes>();
        // PlayerAttributes clamps health to the range 0 to MaxHealth, so an InitHealth above 100
        // would start the player at 100.
        PlayerAttributes.MaxHealth = 100;
        PlayerAttributes.InitHealth = 100;
        PlayerController = Player.AddComponent<PlayerController>();
        // BulletTime finds the enemies to slow through Targeting.GetAllTargets with this tag, so
        // it must equal the tag given in MakeEnemy; each found enemy gets speed 0.2 for 1.5
        // seconds of scaled time.
        PlayerController.EnemyTag = "Enemy";
        PlayerController.BulletTimeSpeed = 0.2f;
        PlayerController.BulletTimeDuration = 1.5f;
        // PlayerHUDController.SendNotice forwards to this private widget, so without this write it
        // would call into a null field.
        StandIn.SetField(Player.AddComponent<PlayerHUDController>(), "_noticeWidget", noticeWidget);

        // game mode and pause menu
        var gameMode = new GameObject("GameMode") { tag = "GameMode" };
        // The "GameMode" tag must match EnemiesManager.GameModeTag, set below.
        GameMode = gameMode.AddComponent<GameMode>();
        PauseMenu = Child(gameMode, "PauseMenu", Vector3.zero);
        // Program ends the run as soon as this button is no longer active itself, so its
        // activeSelf state signals that the game has ended.
        ResumeButton = Child(PauseMenu, "ResumeButton", Vector3.zero);
        StandIn.SetField(GameMode, "PauseMenu", PauseMenu);
        StandIn.SetField(GameMode, "ResumeButton", ResumeButton);

        // pools
        var healthBar = StandIn.MakePrefab("HealthBar");
        // The child's name "Fill" must match EnemyUIController.HealthFillName in MakeEnemy.
        Child(healthBar, "Fill", Vector3.zero).AddComponent<Image>();
        new GameObject("EnemyHealthBarPool").AddComponent<EnemyHealthBarPool>().EnemyHealthBarPrefab = healthBar;

        var damageNumber = StandIn.MakePrefab("DamageIndicator");
        damageNumber.AddComponent<TMP_Text>();
        var damageIndicator = damageNumber.AddComponent<DamageIndicator>();
        damageIndicator.TimeToStartFadeOut = 0.5f;
        damageIndicator.FadeOutSmoothTime = 0.2f;
        damageIndicator.FloatAwaySpeed = 1;
        damageIndicator.PositionRandomOffsetRange = new Vector2(10, 10);
        new GameObject("DamageIndicatorPool").AddComponent<DamageIndicatorPool>().DamageIndicatorPrefab = damageNumber;

        var threat = StandIn.MakePrefab("OffScreenThreatIndicator");
        var threatIndicator = threat.AddComponent<OffScreenThreatIndicator>();
        threatIndicator.TheMeshRenderer = threat.AddComponent<MeshRenderer>();
        // A material array is given to the renderer here, separately from the two materials kept
        // on the indicator.
        threatIndicator.TheMeshRenderer.materials = new[] { new Material() };
        threatIndicator.StandOffMaterial = new Material { color = new Color(1, 1, 1) };
        threatIndicator.AttackMaterial = new Material { color = Color.red };
        new GameObject("OffScreenThreatIndicatorsPool").AddComponent<OffScreenThreatIndicatorsPool>().OffScreenThreatIndicatorPrefab = threat;

        HealthOrbPrefab = StandIn.MakePrefab("HealthOrb");
        var orbCollider = HealthOrbPrefab.AddComponent<SphereCollider>();
        // RunFrame's trigger check pairs colliders only when at least one of them is a trigger, so
        // without this flag the orb would never get OnTriggerEnter when the player reaches it.
        orbCollider.isTrigger = true;
        var orb = HealthOrbPrefab.AddComponent<HealthOrb>();
        orb.Health = 20;
        orb.PlayerTag = "Player";

        // The enemy prefab is built after the orb prefab because it takes the orb as its drop on
        // death.
        EnemyPrefab = MakeEnemy(HealthOrbPrefab);

        var manager = new GameObject("EnemiesManager");
        EnemiesManager = manager.AddComponent<EnemiesManager>();
        EnemiesManager.GameModeTag = "GameMode";
        EnemiesManager.TokenPoolSize = 2;
        EnemiesManager.HotTokenCooldown = 1;
        EnemiesManager.EnemyTag = "Enemy";
        EnemiesManager.EnemyObjectPrefab = EnemyPrefab;
        // The two spawn markers are children of the manager, at local x -1.5 and 1.5 and z 2 and
        // 2.5.
        EnemiesManager.EnemySpawnRangeMarker1 = Child(manager, "SpawnMarker1", new Vector3(-1.5f, 0, 2)).transform;
        EnemiesManager.EnemySpawnRangeMarker2 = Child(manager, "SpawnMarker2", new Vector3(1.5f, 0, 2.5f)).transform;
        EnemiesManager.Waves = waves.ToList();
        EnemiesManager.TriggerNextSpawnOnEnemiesRemaining = 1;
        // This list starts empty rather than null because Program reads and enumerates it every
        // frame.
        EnemiesManager.EnemyControllers = new List<EnemyController>();
    }

    /// <summary>
    /// Builds the enemy prefab from an animator, attributes, UI hooks and a controller, and stores
    /// dropOnDie as EnemyAttributes.DropOnDie.
    /// </summary>
    private static GameObject MakeEnemy(GameObject dropOnDie)
    {
        var enemy = StandIn.MakePrefab("Enemy");
        enemy.tag = "Enemy";
        enemy.layer = LayerMask.NameToLayer("Enemy");

        var animator = enemy.AddComponent<Animator>();
        // In every clip, each event time lies within the clip's length, and the last event falls
        // exactly at the end; for example, NormalATK runs 1 s and fires SetStandoff at 1.
        animator.States["NormalATK"] = ("NormalAttack",
            Clip(1, ("PlayFX", 0.1f), ("AttackDetect", 0.5f), ("OnEndAttack", 0.9f), ("SetStandoff", 1)));
        animator.States["HeavyATK"] = ("HeavyAttack",
            Clip(1.2f, ("PlayHeavyAttackCue", 0), ("PlayFX", 0.5f), ("AttackDetect", 0.8f), ("OnEndAttack", 1.1f), ("SetStandoff", 1.2f)));
        animator.States["HeavyJumpATK"] = ("HeavyJumpAttack",
            Clip(1.2f, ("PlayHeavyAttackCue", 0), ("HeavyJumpTakeOff", 0.3f), ("PlayFX", 0.5f), ("HeavyJumpLanding", 0.8f),
                ("AttackDetect", 0.85f), ("OnEndAttack", 1.1f), ("SetStandoff", 1.2f)));
        animator.States["React"] = ("React", Clip(0.5f, ("OnEndAttack", 0.5f), ("SetStandoff", 0.5f)));
        // Die is a 2 s clip with no events.
        animator.States["Die"] = ("Die", Clip(2));
        enemy.AddComponent<MeshRenderer>();

        var attributes = enemy.AddComponent<EnemyAttributes>();
        attributes.MaxHealth = 100;
        attributes.InitHealth = 100;
        attributes.AttackCoolDown = 2;
        attributes.SwitchToRunGapToIdeal = 2;
        attributes.StandoffDistanceWithAggression = 2;
        attributes.StandoffDistanceWithoutAggression = 4;
        attributes.RandomOffsetForWithoutAggression = 0.5f;
        attributes.RepelDistance = 0.5f;
        attributes.RepelCoefficient = 1;
        attributes.AngerGeneratedPerDamage = 1;
        attributes.DropOnDie = dropOnDie;

        var ui = enemy.AddComponent<EnemyUIController>();
        ui.HealthFillName = "Fill";
        // The health bar anchor sits 2 units above the enemy's origin, and the damage number
        // anchor sits 0.2 higher.
        ui.HealthBarPosition = Child(enemy, "HealthBarPosition", new Vector3(0, 2, 0)).transform;
        ui.DamageIndicatorPosition = Child(enemy, "DamageIndicatorPosition", new Vector3(0, 2.2f, 0)).transform;

        var controller = enemy.AddComponent<EnemyController>();
        // Both strings must match the Player object's tag and layer set in the constructor.
        controller.PlayerTag = "Player";
        controller.PlayerLayerName = "Player";
        // Both spheres are centred 1.5 ahead of the enemy, and the dodge sphere's radius of 2 is
        // 0.5 wider than the attack sphere's radius of 1.5.
        controller.AttackDetectionPosition = new Vector3(0, 0, 1.5f);
        controller.AttackDetectionRadius = 1.5f;
        controller.DodgeDetectionPosition = new Vector3(0, 0, 1.5f);
        controller.DodgeDetectionRadius = 2;
        // The normal attack deals 10 damage at interrupt level 1; the heavy attack deals 20 at
        // level 2, with an anti-interrupt level of 3.
        controller.NormalAttackStats = Stats(10, ReactionType.Left, 1, 1);
        controller.HeavyAttackStats = Stats(20, ReactionType.Heavy, 2, 3);
        controller.AudioSourceWhoosh = enemy.AddComponent<AudioSource>();
        controller.AudioSourceHit = enemy.AddComponent<AudioSource>();
        controller.HeavyAttackCueVFXObject = Child(enemy, "HeavyAttackCue", Vector3.zero);
        controller.HeavyAttackCueVFXObject.AddComponent<ParticleSystem>();
        controller.HeavyAttackCueAudio = new AudioClip { name = "HeavyAttackCue" };
        controller.DropPosition = Child(enemy, "DropPosition", new Vector3(0, 0.5f, 0)).transform;
        // The starting state is Standoff because Program only starts an attack when an enemy is in
        // Standoff.
        StandIn.SetField(controller, "_currentState", EnemyController.EnemyActionState.Standoff);

        enemy.AddComponent<CharacterController>();
        enemy.AddComponent<BehaviourTreeOwner>();
        return enemy;
    }

    /// <summary>
    /// Public so that Program can build the player's strike the same way; each call creates new
    /// Whoosh and Hit clips.
    /// </summary>
    public static AttackStatsSO Stats(float damage, ReactionType reaction, int interruptLevel, int antiInterruptLevel)
    {
        return new AttackStatsSO
        {
            Damage = damage, Reaction = reaction, InterruptLevel = interruptLevel, AntiInterruptLevel = antiInterruptLevel,
            WhooshSound = new AudioClip { name = "Whoosh" }, HitSound = new AudioClip { name = "Hit" }
        };
    }

    /// <summary>
    /// Turns (function, time) pairs into AnimationEvents, keeping the order in which they are
    /// given.
    /// </summary>
    private static AnimationClip Clip(float length, params (string Function, float Time)[] events)
    {
        return new AnimationClip
        {
            length = length,
            events = events.Select(e => new AnimationEvent { functionName = e.Function, time = e.Time }).ToArray()
        };
    }

    private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        var child = new GameObject(name);
        // The parent is set before localPosition so the given offset stays relative to the parent;
        // setting the parent afterwards would keep the world position instead.
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        return child;
    }
}
