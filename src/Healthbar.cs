using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a health value on a UI slider.
/// </summary>
public class Healthbar : MonoBehaviour
{
    public Slider slider;

    public void SetMaxheath(float health)
    {
        slider.maxValue = health;
        slider.value = health;
    }

    public void SetHealth(float health)
    {
        slider.value = health;
    }
}
