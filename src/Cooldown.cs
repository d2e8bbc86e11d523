/*
 * Holds one timed cooldown that CooldownManager counts down. The constructor takes the next id
 * from CooldownManager.instance. Any nonzero starting value registers the cooldown at once, and
 * startCooldown then overwrites that value with maxCooldown.
 */
using UnityEngine;

public class Cooldown
{

    public int id;
    public float maxCooldown;
    public float currentCooldown;
    public string description;

    public Cooldown(float MAXCOOLDOWN, float CURRENTCOOLDOWN = 0, string DESCRIPTION = "")
    {
        id = CooldownManager.instance.getCooldownID();
        maxCooldown = MAXCOOLDOWN;
        currentCooldown = CURRENTCOOLDOWN;
        description = DESCRIPTION;

        // if we want to trigger the cooldown immidiately after initialising
        if (currentCooldown != 0)
        {
            CooldownManager.instance.startCooldown(this);
        }
    }
}
