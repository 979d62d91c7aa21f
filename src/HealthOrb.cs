/*
 * Heals an object with the player tag by Health on trigger entry, then destroys itself so it heals
 * only once.
 */
using UnityEngine;

public class HealthOrb : MonoBehaviour
{
    public float Health;
    public string PlayerTag;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == PlayerTag)
        {
            other.gameObject.GetComponent<PlayerAttributes>().Heal(Health);
            Destroy(gameObject);
        }
    }
}
