/*
 * Drives one enemy's screen UI, which is a pooled health bar, floating damage indicators and an
 * off-screen threat arrow. Start takes one bar and one arrow from scene pools and subscribes to
 * the attributes' health, damage and death events. LateUpdate then moves the bar and indicators to
 * their screen positions each frame. On death both pooled objects are released and their
 * references nulled, which is why later calls guard with Unity null checks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemyUIController : MonoBehaviour
{
    public string HealthFillName;
    public Transform HealthBarPosition;
    public Transform DamageIndicatorPosition;
    [SerializeField] private GameObject _healthBarObject;
    [SerializeField] private EnemyHealthBarPool _enemyHealthBarPool;
    /// <summary>
    /// Indicators currently showing, kept so LateUpdate can steer each one; entries leave through
    /// RemoveDamageIndicatorObject.
    /// </summary>
    private List<GameObject> _damageIndicatorObjects = new List<GameObject>();

    [SerializeField] private GameObject _offScreenThreatIndicatorObject;
    private OffScreenThreatIndicator _offScreenThreatIndicator;

    [SerializeField] private OffScreenThreatIndicatorsPool _offScreenThreatIndicatorsPool;

    private Image _healthBar;
    private DamageIndicatorPool _damageIndicatorPool;

    private EnemyAttributes _enemyAttributes;
    private EnemyController _enemyController;

    private void Start()
    {
        // Fetched first because the arrow's starting visibility reads its InScreen flag.
        _enemyController = GetComponent<EnemyController>();

        // pools
        _enemyHealthBarPool = FindAnyObjectByType<EnemyHealthBarPool>();
        _damageIndicatorPool = FindAnyObjectByType<DamageIndicatorPool>();
        _offScreenThreatIndicatorsPool = FindAnyObjectByType<OffScreenThreatIndicatorsPool>();

        // get ui components
        _healthBarObject = _enemyHealthBarPool.Pool.Get();
        _healthBar = _healthBarObject.transform.Find(HealthFillName).gameObject.GetComponent<Image>();

        _offScreenThreatIndicatorObject = _offScreenThreatIndicatorsPool.Pool.Get();
        _offScreenThreatIndicator = _offScreenThreatIndicatorObject.GetComponent<OffScreenThreatIndicator>();
        // The arrow starts with the standoff look until ThreatIndicatorStateChange reports an
        // attack.
        _offScreenThreatIndicator.UpdateState(false);

        // deactive when first coming out of enemy spawn point is alright
        _offScreenThreatIndicatorObject.SetActive(!_enemyController.InScreen);

        // add delegates
        _enemyAttributes = GetComponent<EnemyAttributes>();
        _enemyAttributes.OnHealthChangedDelegate += UpdateHealth;
        _enemyAttributes.OnDieDelegate += ReleaseHealthBar;
        _enemyAttributes.OnDieDelegate += ReleaseOffScreenThreatIndicator;
        _enemyAttributes.OnTakingDamageDelegate += ShowDamage;
    } // Start

    private void LateUpdate()
    {
        // health bar follows enemy
        var healthBarPositionOnScreen =
            Camera.main.WorldToScreenPoint(HealthBarPosition.position);
        if (_healthBarObject)
        {
            _healthBarObject.transform.position = healthBarPositionOnScreen;
        }

        // Every live indicator is steered toward this one anchor, recomputed each frame.
        var damageIndicatorPositionOnScreen = Camera.main.WorldToScreenPoint(DamageIndicatorPosition.position);
        foreach (var damageIndicatorObject in _damageIndicatorObjects)
        {
            damageIndicatorObject.GetComponent<DamageIndicator>().UpdateTargetPosition(damageIndicatorPositionOnScreen);
        }

        // update off screen indicator rotation
        if (_offScreenThreatIndicatorObject)
        {
            // The arrow is only turned while it is shown, that is, while the enemy is off screen.
            if (_offScreenThreatIndicatorObject.activeSelf)
            {
                _offScreenThreatIndicator?.UpdateLookAt(transform);
            }
        }
    }

    public void UpdateHealth(float health, float maxHealth)
    {
        if (_healthBar)
        {
            // For example, 25 health of 100 fills a quarter of the bar; the guard skips the update
            // once the bar has been released on death.
            _healthBar.fillAmount = health / maxHealth;
        }
    }

    public void ReleaseHealthBar()
    {
        // Runs on death; nulling makes LateUpdate and UpdateHealth skip the bar afterwards.
        _enemyHealthBarPool.Pool.Release(_healthBarObject);
        _healthBarObject = null;
        _healthBar = null;
    }

    public void ReleaseOffScreenThreatIndicator()
    {
        _offScreenThreatIndicatorsPool.Pool.Release(_offScreenThreatIndicatorObject);
        _offScreenThreatIndicatorObject = null;
        _offScreenThreatIndicator = null;
    }

    public void ShowDamage(float damage)
    {
        var damageIndicatorObject = _damageIndicatorPool.Pool.Get();
        var damageIndicator = damageIndicatorObject.GetComponent<DamageIndicator>();
        damageIndicator.SetDamage(damage);
        _damageIndicatorObjects.Add(damageIndicatorObject);
        // The indicator calls back with itself when it disappears, which removes it from the list.
        damageIndicator.OnDisappearDelegate += RemoveDamageIndicatorObject;
    }

    public void RemoveDamageIndicatorObject(GameObject damageIndicatorObject)
    {
        _damageIndicatorObjects.Remove(damageIndicatorObject);
        // Only active objects go back to the pool, so one already deactivated is not released a
        // second time.
        if (damageIndicatorObject.activeSelf)
        {
            _damageIndicatorPool.Pool.Release(damageIndicatorObject);
        }
    }

    public void ShowThreatIndicator(bool show)
    {
        // After death the arrow reference is null and this does nothing.
        if (_offScreenThreatIndicatorObject)
        {
            _offScreenThreatIndicatorObject.SetActive(show);
        }
    }

    public void ThreatIndicatorStateChange(bool attack)
    {
        if (_offScreenThreatIndicator)
        {
            _offScreenThreatIndicator.UpdateState(attack);
        }
    }
}
