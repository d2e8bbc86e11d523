using UnityEngine;

/// <summary>
/// Base of every enemy: it keeps the health, takes damage and dies at 0 health.
/// </summary>
public class EnemieBase : MonoBehaviour
{
    public float maxHealth;
    public float currentHealth;
    public bool ignoreSameTypeDamage;

    public virtual void Start()
    {
        currentHealth = maxHealth;
    }

    /// <summary>
    /// Subtracts the damage; at 0 health or below the enemy dies.
    /// </summary>
    public virtual void DamageTarget(float damage, bool isLightDamage)
    {
        currentHealth -= damage;
        if (currentHealth <= 0)
        {
            Die();
        }
    }

    public virtual void Die()
    {
        Destroy(gameObject);
    }
}
