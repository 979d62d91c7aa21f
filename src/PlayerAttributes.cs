/*
 * Keeps the player's health within 0 to MaxHealth through a clamping setter. Start sets the health
 * to InitHealth, and Heal and TakeDamage adjust it.
 */
using UnityEngine;


public class PlayerAttributes : MonoBehaviour
{
    // in this file: handling player status

    public float MaxHealth;
    public float InitHealth;

    [Space(10f)]
    [SerializeField]
    private float _health;
    public float Health {
        get {
            return _health;
        }
        private set {
            _health = Mathf.Clamp(value, 0, MaxHealth);
        }
    }

    void Start()
    {
        Health = InitHealth;
    }

    public void Heal(float amount) {
        Health += amount;
    }

    public void TakeDamage(float damage) {
        Health -= damage;
    }
}
