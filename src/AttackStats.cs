/*
 * Holds attack data as a ScriptableObject asset and as a per-hit struct built from it.
 * AttackStatsToInfo copies the damage, reaction, interrupt level and anger flag from the asset and
 * adds the attacker. Anti-interrupt level, hit stop, camera impulse and sounds stay only on the
 * asset.
 */
using UnityEngine;


public struct AttackInfo {
    public GameObject Attacker;
    public float Damage;
    public ReactionType Reaction;
    public int InterruptionLevel;
    public bool GenerateAnger;

    public static AttackInfo AttackStatsToInfo(AttackStatsSO attackStats, GameObject attacker) {
        return new AttackInfo() {
            Attacker = attacker,
            Damage = attackStats.Damage,
            Reaction = attackStats.Reaction,
            InterruptionLevel = attackStats.InterruptLevel,
            GenerateAnger = attackStats.GenerateAnger,
        };
    }
}

[CreateAssetMenu(fileName = "AttackStatsSO", menuName = "Scriptable Objects/AttackStatsSO")]
public class AttackStatsSO : ScriptableObject
{
    public float Damage;
    public ReactionType Reaction;
    public int InterruptLevel;
    public int AntiInterruptLevel;
    public bool GenerateAnger;

    public float HitStopTime;
    public float HitStopSpeed;
    public Vector3 cameraImpulse;

    public AudioClip WhooshSound;

    public AudioClip HitSound;
}
