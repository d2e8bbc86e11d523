using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Counts down running cooldowns every frame. A cooldown counts as running when its id is in the
/// list.
/// </summary>
public class CooldownManager : MonoBehaviour
{

    public static CooldownManager instance;

    private int currentID = 0;

    private List<Cooldown> listOfCooldowns = new List<Cooldown>();

    private void Awake()
    {
        

        if (instance == null)
        {
            instance = this;
        } else if (instance != this)
        {
            Destroy(this);
        }
    }

    // Update is called once per frame
    void Update()
    {

        // Scaled time, so a timeScale of 0 freezes every cooldown.
        float dt = Time.deltaTime;
        for (int i = 0; i < listOfCooldowns.Count; i++)
        {
            listOfCooldowns[i].currentCooldown -= dt;
            if (listOfCooldowns[i].currentCooldown <= 0)
            {
                listOfCooldowns[i].currentCooldown = 0;
                listOfCooldowns.RemoveAt(i);
                // Stepping back after RemoveAt keeps the next element from being skipped.
                i--;
            }
        }
        
    }

    /// <summary>
    /// IDs count up from 0 and are unique only within this manager.
    /// </summary>
    public int getCooldownID()
    {
        int idtu = currentID;
        currentID++;
        return idtu;
    }
    /// <summary>
    /// Sets currentCooldown to maxCooldown and starts counting. Calling it again for an id that is
    /// already running changes nothing.
    /// </summary>
    public void startCooldown(Cooldown cooldown)
    {
        // cooldownAlreadExists wir dein startCooldown funktion ausgeführt, wir wollen nicht dass
        //jedes eum seine eigentliche maxCooldown funktion gesetzt wird, da sonst jeder schuss, wenn man 
        //auf den burst-emssion timer hockt die cooldown des attacks immer wieder auf aufmerksam macht. 
        if (listOfCooldowns.Any(item => item.id == cooldown.id))
        {
            return;
        }

        cooldown.currentCooldown = cooldown.maxCooldown;
        listOfCooldowns.Add(cooldown);
    }

    /// <summary>
    /// Unlike startCooldown, this restarts a running cooldown at full length. A cooldown that is
    /// not running is started instead.
    /// </summary>
    public void resetCooldown(Cooldown cooldown)
    {
        if (!listOfCooldowns.Any(item => item.id == cooldown.id))
        {
            startCooldown(cooldown);
            return;
        }
        cooldown.currentCooldown = cooldown.maxCooldown;

    }


}
