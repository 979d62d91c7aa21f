using System.Linq;
using NodeCanvas.BehaviourTrees;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = EnemyController.EnemyActionState;

public class CombatTests : SceneTest
{
    private static bool InState(EnemyController enemy, string state) =>
        enemy.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

    // the arena with one enemy, after some frames
    private static (Arena, EnemyController) OneEnemy(int frames)
    {
        // Index 0 assumes the single enemy exists after the given frames; an empty list would
        // throw here.
        var arena = new Arena(1);
        Frames(frames);
        return (arena, arena.EnemiesManager.EnemyControllers[0]);
    }

    [Fact]
    public void WavesComeAndTheLastOneClearedWins()
    {
        var arena = new Arena(2, 1);
        var placed = Object.Instantiate(arena.EnemyPrefab, new Vector3(0, 0, 6), Quaternion.identity);
        Frames(1);
        var enemies = arena.EnemiesManager.EnemyControllers;
        Assert.Equal(3, enemies.Count);
        Assert.Contains(placed.GetComponent<EnemyController>(), enemies);
        Assert.Equal("More Enemies Incoming", arena.NoticeText.text);
        // The placed enemy must be enemies[0]: Skip(1) checks the rest against the spawn box of x
        // -1.5 to 1.5 and z 2 to 2.5, and its z of 6 lies outside it.
        Assert.All(enemies.Skip(1), e => Assert.True(e.transform.position.x >= -1.5f && e.transform.position.x <= 1.5f
            && e.transform.position.z >= 2 && e.transform.position.z <= 2.5f && e.transform.position.y == 0));

        var first = enemies[0];
        first.ReceiveAttack(Hit(1000));
        enemies[0].ReceiveAttack(Hit(1000));
        // No frame passes between the hits and this count, so a kill takes the enemy out of the
        // live list during ReceiveAttack itself.
        Assert.Equal(2, enemies.Count);
        // The body outlives the kill by at least 29 frames and is gone by 31; the win notice below
        // waits through the same window.
        Frames(29);
        Assert.True(first.gameObject);
        Frames(2);
        Assert.False(first.gameObject);

        enemies[1].ReceiveAttack(Hit(1000));
        enemies[0].ReceiveAttack(Hit(1000));
        Assert.Empty(enemies);
        Frames(29);
        Assert.NotEqual("YOU WIN", arena.NoticeText.text);
        Frames(2);
        Assert.Equal("YOU WIN", arena.NoticeText.text);
        // Winning freezes time at scale 0 with the resume button hidden.
        Assert.False(arena.ResumeButton.activeSelf);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void TokensGrowAndComeBackHotOrAtOnce()
    {
        var arena = new Arena(3);
        Frames(1);
        var enemies = arena.EnemiesManager.EnemyControllers;
        var attributes = arena.EnemyPrefab.GetComponent<EnemyAttributes>();
        // One token is handed out on the first frame even with three enemies; the holder stands at
        // the aggression distance, the rest at the no-aggression distance give or take the random
        // offset.
        var holder = Assert.Single(enemies, e => e.AggressionToken);
        Assert.Equal(attributes.StandoffDistanceWithAggression, holder.IdealStandoffDistance);
        Assert.All(enemies.Where(e => !e.AggressionToken), e => Assert.InRange(e.IdealStandoffDistance,
            attributes.StandoffDistanceWithoutAggression - attributes.RandomOffsetForWithoutAggression,
            attributes.StandoffDistanceWithoutAggression + attributes.RandomOffsetForWithoutAggression));
        // By frame 13 a second token has been given, and by frame 33 there are still only two.
        Frames(12);
        Assert.Equal(2, enemies.Count(e => e.AggressionToken));
        Frames(20);
        Assert.Equal(2, enemies.Count(e => e.AggressionToken));

        // Ending the attack takes the token at once, but it is only handed out again between 10
        // and 12 frames later; a holder's death, below, refills within one frame.
        holder.OnEndAttack();
        Assert.False(holder.AggressionToken);
        Frames(9);
        Assert.Equal(1, enemies.Count(e => e.AggressionToken));
        Frames(3);
        Assert.Equal(2, enemies.Count(e => e.AggressionToken));

        enemies.First(e => e.AggressionToken).ReceiveAttack(Hit(1000));
        Frames(1);
        Assert.Equal(2, enemies.Count(e => e.AggressionToken));
    }

    // in screen counts 1, cooled down 2
    [Fact]
    public void TokensGoFirstToCooledDownThenInScreenEnemies()
    {
        var arena = new Arena();
        arena.EnemiesManager.TokenPoolSize = 1;
        var inScreen = Object.Instantiate(arena.EnemyPrefab, new Vector3(0, 0, 3), Quaternion.identity).GetComponent<EnemyController>();
        var other = Object.Instantiate(arena.EnemyPrefab, new Vector3(1, 0, 3), Quaternion.identity).GetComponent<EnemyController>();
        var offScreen = Object.Instantiate(arena.EnemyPrefab, new Vector3(0, 0, -20), Quaternion.identity).GetComponent<EnemyController>();
        Frames(1);
        Assert.True(inScreen.AggressionToken);

        (inScreen.AttackCoolDownTimer, other.AttackCoolDownTimer, offScreen.AttackCoolDownTimer) = (5, 5, 0);
        // With the weights above, inScreen and other score 1 each (on screen, still cooling) and
        // offScreen scores 2 (cooled down), so the freed token goes to offScreen.
        inScreen.OnEndAttack();
        Frames(12);
        Assert.True(offScreen.AggressionToken);

        (other.AttackCoolDownTimer, offScreen.AttackCoolDownTimer) = (0, 0);
        // Now other scores 3, on screen and cooled down, against offScreen's 2 and inScreen's 1.
        offScreen.OnEndAttack();
        Frames(12);
        Assert.True(other.AggressionToken);
    }

    [Fact]
    public void AttackClipEventsPlaySoundsAndHitThePlayer()
    {
        var (arena, enemy) = OneEnemy(5);
        var attributes = enemy.GetComponent<EnemyAttributes>();
        enemy.NormalAttack();
        Assert.Equal(State.Attack, enemy.CurrentState);
        Assert.Equal(enemy.NormalAttackStats.AntiInterruptLevel, attributes.AntiInterruptLevel);
        Assert.True(InState(enemy, "NormalAttack"));
        // The whoosh event falls within the first 3 frames of the clip and the damage event
        // between frames 4 and 6, taking health from 100 to 90.
        Frames(3);
        Assert.True(enemy.AudioSourceWhoosh.isPlaying);
        Assert.Same(enemy.NormalAttackStats.WhooshSound, enemy.AudioSourceWhoosh.clip);
        Assert.Equal(100, arena.PlayerAttributes.Health);
        Frames(3);
        Assert.Equal(90, arena.PlayerAttributes.Health);
        Assert.Same(enemy.NormalAttackStats.HitSound, enemy.AudioSourceHit.clip);
        // By 11 frames the clip has ended, the enemy is back in Standoff and its anti-interrupt
        // level is 0.
        Frames(5);
        Assert.Equal(State.Standoff, enemy.CurrentState);
        Assert.Equal(0, attributes.AntiInterruptLevel);

        // HeavyAttack spends the anger: 50 is set back to BaseAnger before any frame passes.
        attributes.Anger = 50;
        enemy.HeavyAttack();
        Assert.Equal(attributes.BaseAnger, attributes.Anger);
        Assert.Equal(enemy.HeavyAttackStats.AntiInterruptLevel, attributes.AntiInterruptLevel);
        Frames(1);
        Assert.True(enemy.HeavyAttackCueVFXObject.GetComponent<ParticleSystem>().isPlaying);
        Assert.Same(enemy.HeavyAttackCueAudio, enemy.AudioSourceHit.clip);
        // The heavy hit lands by frame 10 and takes 30, from 90 to 70.
        Frames(9);
        Assert.Equal(70, arena.PlayerAttributes.Health);
    }

    [Fact]
    public void DodgeStartsOneBulletTimeAndTheAttackMisses()
    {
        var arena = new Arena(2);
        Frames(5);
        var enemies = arena.EnemiesManager.EnemyControllers;
        // Dodge is held only around the first frame of the attack; after it every enemy is in
        // bullet time at animator speed 0.2.
        arena.PlayerController.CurrentState = PlayerController.ActionState.Dodge;
        enemies[0].NormalAttack();
        Frames(1);
        arena.PlayerController.CurrentState = PlayerController.ActionState.Normal;
        Assert.All(enemies, e => Assert.True(e.InBulletTime));
        Assert.All(enemies, e => Assert.Equal(0.2f, e.GetComponent<Animator>().speed));
        Frames(8);
        // This call comes 9 frames into the running bullet time and is dropped by
        // PlayerController's _inBulletTime flag, so the first bullet time still ends by frame 16.
        arena.PlayerController.DodgeIntoBulletTime();
        Frames(7);
        Assert.All(enemies, e => Assert.False(e.InBulletTime));
        Assert.All(enemies, e => Assert.Equal(1, e.GetComponent<Animator>().speed));
        Frames(3);
        // More than half the clip has played and health is still 100, so the dodged attack did no
        // damage.
        Assert.True(enemies[0].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime > 0.5f);
        Assert.Equal(100, arena.PlayerAttributes.Health);

        // a second bullet time from the ignored call would end this one early
        arena.PlayerController.DodgeIntoBulletTime();
        Frames(6);
        Assert.All(enemies, e => Assert.True(e.InBulletTime));
    }

    [Fact]
    public void HitsStaggerAndDamageUntilDeath()
    {
        var (_, enemy) = OneEnemy(1);
        var attributes = enemy.GetComponent<EnemyAttributes>();
        var animator = enemy.GetComponent<Animator>();
        GameObject diedWith = null;
        attributes.OnDieWithSelfDelegate += obj => diedWith = obj;

        // ReactionType.Right reaches the animator's ReactionType integer as 3; the hit takes
        // health from 100 to 70 and, with GenerateAnger, leaves anger at 30.
        enemy.ReceiveAttack(Hit(30, 1, ReactionType.Right) with { GenerateAnger = true });
        Assert.Equal(3, animator.GetInteger(Animator.StringToHash("ReactionType")));
        Assert.True(InState(enemy, "React"));
        Assert.Equal(State.Stagger, enemy.CurrentState);
        Assert.Equal(70, attributes.Health);
        Assert.Equal(30, attributes.Anger);
        // The stagger is over within 6 frames.
        Frames(6);
        Assert.Equal(State.Standoff, enemy.CurrentState);

        // A killing hit fires OnDieWithSelfDelegate with the enemy's own GameObject, switches off
        // its behaviour tree and character controller, drops its token and leaves a HealthOrb at
        // DropPosition.
        enemy.ReceiveAttack(Hit(1000, 1, ReactionType.Heavy));
        Assert.Same(enemy.gameObject, diedWith);
        Assert.Equal(State.Dead, enemy.CurrentState);
        Assert.True(InState(enemy, "Die"));
        Assert.False(enemy.GetComponent<BehaviourTreeOwner>().enabled);
        Assert.False(enemy.GetComponent<CharacterController>().enabled);
        Assert.False(enemy.AggressionToken);
        var orb = Object.FindAnyObjectByType<HealthOrb>();
        Assert.Equal(enemy.DropPosition.position, orb.transform.position);
    }

    [Fact]
    public void HitRulesForAntiInterruptBulletTimeInvulnerableAndDeath()
    {
        var (_, enemy) = OneEnemy(1);
        var attributes = enemy.GetComponent<EnemyAttributes>();

        // not beating the attack's anti-interrupt level: damage, no reaction
        enemy.NormalAttack();
        // Hit(10) does not beat NormalAttack's anti-interrupt level, so the attack keeps playing
        // while health still drops from 100 to 90.
        enemy.ReceiveAttack(Hit(10));
        Assert.Equal(State.Attack, enemy.CurrentState);
        Assert.True(InState(enemy, "NormalAttack"));
        Assert.Equal(90, attributes.Health);

        // in bullet time every hit reacts
        enemy.BulletTimeStart(0.2f);
        // In bullet time the same Hit(10) staggers the attacking enemy.
        enemy.ReceiveAttack(Hit(10));
        Assert.Equal(State.Stagger, enemy.CurrentState);
        enemy.BulletTimeEnd();

        // Invulnerable does not stop the damage here: health still goes from 90 to 80.
        attributes.Invulnerable = true;
        enemy.ReceiveAttack(Hit(10, 5));
        Assert.Equal(80, attributes.Health);
        attributes.Invulnerable = false;

        // After the kill, health rests at 0 rather than below, and a later staggering hit neither
        // changes it nor takes the enemy out of Dead and its Die state.
        enemy.ReceiveAttack(Hit(1000));
        enemy.ReceiveAttack(Hit(10, 5, ReactionType.Right));
        Assert.Equal(0, attributes.Health);
        Assert.Equal(State.Dead, enemy.CurrentState);
        Assert.True(InState(enemy, "Die"));
    }

    [Fact]
    public void JumpAttackClosesInOnWhereThePlayerStood()
    {
        var (arena, enemy) = OneEnemy(5);
        // Gap is the horizontal distance from the world origin, which the test treats as where the
        // player stood when the jump began.
        float Gap() => new Vector2(enemy.transform.position.x, enemy.transform.position.z).magnitude;
        var start = Gap();
        enemy.HeavyJumpAttack();
        Frames(4);
        // Moving the player 4 frames in does not redirect the jump: 5 frames later the enemy is at
        // least 0.5 closer to the origin but at least 1 away.
        arena.Player.transform.position = new Vector3(5, 0, -5);
        Frames(5);
        var landed = Gap();
        Assert.InRange(landed, 1, start - 0.5f);
        // Once landed, 4 more frames leave the gap unchanged to 3 decimals.
        Frames(4);
        Assert.Equal(landed, Gap(), 3);

        // a staggering hit stops it
        enemy.HeavyJumpAttack();
        Frames(4);
        enemy.ReceiveAttack(Hit(10, 5));
        var hitAt = Gap();
        Frames(3);
        Assert.Equal(hitAt, Gap(), 3);
    }

    [Fact]
    public void HealthBarFollowsAndDamageNumbersFadeBackToThePool()
    {
        var (_, enemy) = OneEnemy(1);
        var ui = enemy.GetComponent<EnemyUIController>();
        var fill = Object.FindAnyObjectByType<Image>();
        // The health bar's parent sits at the screen point of HealthBarPosition.
        Assert.Equal(Camera.main.WorldToScreenPoint(ui.HealthBarPosition.position), fill.transform.parent.position);

        // 24.6 damage from 100 leaves 75.4, a fill of 0.754, while the number shown rounds to 25.
        enemy.ReceiveAttack(Hit(24.6f));
        Assert.Equal(0.754f, fill.fillAmount, 3);
        var number = Object.FindAnyObjectByType<DamageIndicator>();
        Assert.Equal("25", number.GetComponent<TMPro.TMP_Text>().text);
        // After one frame the number is within 10 pixels of DamageIndicatorPosition's screen x; it
        // then rises, and 20 frames later it is inactive rather than destroyed.
        Frames(1);
        var target = Camera.main.WorldToScreenPoint(ui.DamageIndicatorPosition.position);
        var shown = number.transform.position;
        Assert.InRange(shown.x - target.x, -10, 10);
        Frames(6);
        Assert.True(number.transform.position.y > shown.y);
        Frames(20);
        Assert.False(number.gameObject.activeSelf);

        // Killing the enemy hides its health bar, and no threat indicator appears even once the
        // body is moved to z -20.
        enemy.ReceiveAttack(Hit(1000));
        Assert.False(fill.transform.parent.gameObject.activeSelf);
        Assert.Null(Object.FindAnyObjectByType<OffScreenThreatIndicator>());
        enemy.transform.position = new Vector3(0, 0, -20);
        Frames(1);
        Assert.Null(Object.FindAnyObjectByType<OffScreenThreatIndicator>());
    }

    [Fact]
    public void ThreatIndicatorShowsOffScreenFacingTheEnemyInItsStateColour()
    {
        var (_, enemy) = OneEnemy(1);
        Assert.Null(Object.FindAnyObjectByType<OffScreenThreatIndicator>());

        // The enemy is raised to y 1, yet the facing stays flat: it matches the normalized (3, 0,
        // -20), about (0.148, 0, -0.989).
        enemy.transform.position = new Vector3(3, 1, -20);
        Frames(2);
        var indicator = Object.FindAnyObjectByType<OffScreenThreatIndicator>();
        var facing = indicator.transform.forward;
        var toEnemy = new Vector3(3, 0, -20).normalized;
        Assert.Equal(0, facing.y, 3);
        Assert.Equal(toEnemy.x, facing.x, 3);
        Assert.Equal(toEnemy.z, facing.z, 3);
        Assert.Equal(indicator.StandOffMaterial.color, indicator.TheMeshRenderer.materials[0].color);
        // The colour follows the enemy state: attack at once, standoff again 11 frames later, the
        // span after which the attack test finds Standoff.
        enemy.NormalAttack();
        Assert.Equal(indicator.AttackMaterial.color, indicator.TheMeshRenderer.materials[0].color);
        Frames(11);
        Assert.Equal(indicator.StandOffMaterial.color, indicator.TheMeshRenderer.materials[0].color);

        // Back in view at z 3, the indicator is deactivated, not destroyed.
        enemy.transform.position = new Vector3(0, 0, 3);
        Frames(1);
        Assert.False(indicator.gameObject.activeSelf);
    }

    [Fact]
    public void HealthOrbHealsThePlayerUpToMaxOnly()
    {
        var arena = new Arena(1);
        Frames(1);
        // Health goes from 100 to 70; in one frame the orb at the origin is taken and heals 20 to
        // 90, while the orb by the enemy stays.
        arena.PlayerController.ReceiveAttack(Hit(30));
        var enemyPosition = arena.EnemiesManager.EnemyControllers[0].transform.position;
        var byEnemy = Object.Instantiate(arena.HealthOrbPrefab, enemyPosition, Quaternion.identity);
        var first = Object.Instantiate(arena.HealthOrbPrefab, Vector3.zero, Quaternion.identity);
        Frames(1);
        Assert.Equal(90, arena.PlayerAttributes.Health);
        Assert.False(first);
        Assert.True(byEnemy);

        // A third orb at 90 gives 100, not 110, so healing stops at the maximum.
        Object.Instantiate(arena.HealthOrbPrefab, Vector3.zero, Quaternion.identity);
        Frames(1);
        Assert.Equal(100, arena.PlayerAttributes.Health);
    }

    [Fact]
    public void SelectedEnemyDrawsItsDetectionSpheres()
    {
        var (_, enemy) = OneEnemy(1);
        // The sphere's centre is AttackDetectionPosition turned by the enemy's rotation and added
        // to its position.
        var at = enemy.transform.position + enemy.transform.rotation * enemy.AttackDetectionPosition;
        enemy.ShowAttackDetectionOnDrawGizmosSelected = true;
        enemy.gameObject.SendMessage("OnDrawGizmosSelected");
        Assert.Equal(new[] { (at, enemy.AttackDetectionRadius, Color.red) }, Gizmos.Drawn);

        Gizmos.Drawn.Clear();
        // With both flags set, the attack sphere is drawn first in red, then the dodge sphere in
        // yellow.
        enemy.ShowDodgeDetectionOnDrawGizmosSelected = true;
        enemy.gameObject.SendMessage("OnDrawGizmosSelected");
        Assert.Equal(new[] { Color.red, Color.yellow }, Gizmos.Drawn.Select(d => d.Color));
        Assert.Equal(enemy.DodgeDetectionRadius, Gizmos.Drawn[1].Radius);
    }
}
