using System.Collections;
using UnityEngine;

[RequireComponent(typeof(PlayerAttributes))]
public class PlayerController : MonoBehaviour
{
    public enum ActionState
    {
        Normal,
        Dodge
    }

    public ActionState CurrentState;

    [Header("Bullet Time")] public string EnemyTag;
    public float BulletTimeSpeed;
    public float BulletTimeDuration;

    private bool _inBulletTime;

    /// <summary>
    /// called by enemy attack detection
    /// </summary>
    public void ReceiveAttack(AttackInfo attackInfo)
    {
        GetComponent<PlayerAttributes>().TakeDamage(attackInfo.Damage);
    }

    /// <summary>
    /// called by enemy dodge detection. slows every enemy down for a while, once at a time
    /// </summary>
    public void DodgeIntoBulletTime()
    {
        if (!_inBulletTime)
        {
            StartCoroutine(BulletTime());
        }
    }

    private IEnumerator BulletTime()
    {
        _inBulletTime = true;
        var enemies = Targeting.GetAllTargets(EnemyTag);
        foreach (var enemy in enemies)
        {
            enemy.GetComponent<EnemyController>().BulletTimeStart(BulletTimeSpeed);
        }

        yield return new WaitForSeconds(BulletTimeDuration);

        // dead bodies may be gone by now
        foreach (var enemy in enemies)
        {
            if (enemy)
            {
                enemy.GetComponent<EnemyController>().BulletTimeEnd();
            }
        }

        _inBulletTime = false;
    }
}
