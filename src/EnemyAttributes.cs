/*
 * Holds an enemy's tuning values and its live health, anti-interrupt level and anger. Health and
 * AntiInterruptLevel change only inside this class, and each setter runs its change handler only
 * when the value really differs. The health handler raises the death events, clamps the value and
 * reports the new health. TakeDamage is the entry point for hits, and Start sets the starting
 * values.
 */
using UnityEngine;


public class EnemyAttributes : MonoBehaviour
{
    // in this file: handling enemy status

    public bool Invulnerable;

    public float MaxHealth;
    public float InitHealth;

    [Space(10f)]
    public float AttackCoolDown;
    // attack cooldown is time passed between starting two attack
    // attack time should be less than attack cooldown.

    public float AttackCoolDownRandomOffsetMin;
    public float AttackCoolDownRandomOffsetMax;

    [Space(10f)]
    public int DefaultAntiInterruptLevel;

    [Header("Distance")]
    public float SwitchToRunGapToIdeal;
    public float CloseRangeAttackDistance;
    public float JumpRangeAttackDistance;
    public float StandoffDistanceWithAggression;
    public float StandoffDistanceWithoutAggression;
    public float RandomOffsetForWithoutAggression;
    
    [Header("Collision Avoidance")]
    public float RepelDistance;
    public float RepelCoefficient;

    [Space(10f)]
    public float HeavyAttackChance;

    [Space(10f)]
    public float BaseAnger;
    public float AngerGeneratedPerDamage;
    public float AngerOverflowToAttackImmediately;
    
    [Space(10f)]
    public GameObject DropOnDie;

    [Space(10f)]
    [SerializeField]
    private float _health;
    public float Health {
        get {
            return _health;
        }
        private set {
            // Setting the same value again does nothing, so no events fire when nothing changed.
            if(_health != value) {
                _health = value;
                OnHealthChanged();
            }
        }
    }

    [SerializeField]
    private int _antiInterruptLevel;
    public int AntiInterruptLevel {
        get {
            return _antiInterruptLevel;
        }
        private set {
            if(_antiInterruptLevel != value) {
                _antiInterruptLevel = value;
                OnAntiInterruptLevelChanged();
            }
        }
    }

    [SerializeField]
    private float _anger;
    public float Anger {
        get {
            return _anger;
        }
        set {
            if(_anger != value) {
                _anger = value;
                OnAngerChanged(value);
            }
        }
    }



    public delegate void EventHandler();
    public event EventHandler OnDieDelegate;

    public delegate void EventObjectHandler(GameObject obj);

    public event EventObjectHandler OnDieWithSelfDelegate;

    public delegate void EventOneParaHandler(float value);
    public event EventOneParaHandler OnTakingDamageDelegate;

    public delegate void EventTwoParaHandler(float valueA, float valueB);
    public event EventTwoParaHandler OnHealthChangedDelegate;

    void Start()
    {
        Health = InitHealth;
        Anger = BaseAnger;
        AntiInterruptLevel = DefaultAntiInterruptLevel;
    }

    /// <summary>
    /// Death events fire whenever a change leaves health at or below zero, before the clamp. For
    /// example, 10 health taking 25 damage gives -15, fires both death events, is clamped to 0, and
    /// then reports (0, MaxHealth).
    /// </summary>
    public void OnHealthChanged() {
        if(_health <= 0) {
            if(OnDieDelegate != null) {
                OnDieDelegate();
            }

            if(OnDieWithSelfDelegate != null) {
                OnDieWithSelfDelegate(gameObject);
            }
        }
        _health = Mathf.Clamp(_health, 0, MaxHealth);

        if(OnHealthChangedDelegate != null) {
            OnHealthChangedDelegate(Health, MaxHealth);
        }
    }

    public void OnAntiInterruptLevelChanged() {
        // Negative levels are raised to 0; there is no upper limit.
        _antiInterruptLevel = Mathf.Clamp(_antiInterruptLevel, 0, int.MaxValue);
    }

    public void TakeDamage(float damage, bool generateAnger) {
        // Invulnerable blocks only the health loss. Anger is still added and
        // OnTakingDamageDelegate still fires with the full damage.
        if(!Invulnerable) {
            Health -= damage;
        }
        if(generateAnger) {
            // Anger grows in proportion to the damage: 20 damage at 0.5 per point adds 10.
            Anger += damage * AngerGeneratedPerDamage;
        }

        OnTakingDamageDelegate(damage);
    }

    public void ChangeAntiInterruptLevel(int newAntiInterruptLevel) {
        // The given level is added on top of the default, so with a default of 1, passing 2 gives
        // 3, and passing -5 gives -4, which is clamped to 0.
        AntiInterruptLevel = newAntiInterruptLevel + DefaultAntiInterruptLevel;
    }

    public void OnAngerChanged(float value) {
    }

    public void ResetAnger() {
        Anger = BaseAnger;
    }
}
