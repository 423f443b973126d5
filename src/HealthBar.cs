using UnityEngine;

/// <summary>
/// A monster's health. The bar's x scale shows the share left of what it started with.
/// </summary>
public class HealthBar : MonoBehaviour
{
    public float CurrentHealth;

    private float maxHealth;

    private void Awake()
    {
        maxHealth = CurrentHealth;
    }

    private void Update()
    {
        transform.localScale = new Vector3(Mathf.Max(0, CurrentHealth / maxHealth), 1, 1);
    }
}
