/*
 * Drives the player. Input messages (OnMovement, OnFireMelee and the other On methods) set the
 * movement vector and the firing flags. Update turns those flags into OnFirePressed events every
 * frame and sets animator parameters, and FixedUpdate applies the velocity. The three firing flags
 * are shared between the input handlers and Update, which is where a ranged fire suspended by
 * melee resumes. DamageTarget lowers health, plays feedback and starts the Die coroutine once,
 * which fades the post-processing lift and then loads respawnLevel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PlayerCharacter;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;

public class OnFireEventArgs : EventArgs
{
    public bool Melee { get; set; }
}
public class PlayerCharacterMain : MonoBehaviour
{
    private Rigidbody2D body;
    public PlayerCharacter.PlayerAccess playerAccess;

    private Vector2 movementDirection;

    
    public float DefaultPlayerSpeed;
    public float runSpeed;
    public string respawnLevel = "StartingRoom";

    public Healthbar healthbar;
    public float maxHealth;
    public float currentHealth;

    public bool canDie;
    public bool allowGodModeActivation;
    public bool allowTimeScaleAdjustment;

    // Death variables:
    public float deathFadeTime;
    public float deathMaxFadeLift;
    bool dying = false;

    void Start()
    {
        body = GetComponent<Rigidbody2D>();
        currentHealth = maxHealth;
        healthbar.SetMaxheath(maxHealth);
        // The pause menu is looked up once by GameObject name; if it is missing, OnPause only logs
        // a warning.
        GameObject PauseObj = GameObject.Find("PauseMenuGO");
        if (PauseObj != null)
        {
            _pauseMenu = PauseObj.GetComponent<PauseMenu>();
        }
    }

    private bool _isFiringRanged;
    private bool _isFiringMelee;
    private bool _overrideFiringRanged;

    public event EventHandler OnDashPressed;
    public event EventHandler OnFirePressed;
    public event EventHandler OnFireStopped;
    public event EventHandler OnStateSwapPressed;

    LiftGammaGain lgg;
    public Animator animator;
    private PauseMenu _pauseMenu;
    public Transform pfPlayerHitParticlesLight, pfPlayerHitParticlesDark;
    
    // Update is called once per frame
    void Update()
    {
        // Override filing array
        if (!_isFiringMelee && _overrideFiringRanged)
        {
            _overrideFiringRanged = false;
            _isFiringRanged = true;
        }
        // Fire event mechanism, direction is passed into FireController
        if (_isFiringMelee || _isFiringRanged)
        {
            // Raised every frame while either flag is set, not only on the press.
            OnFirePressed?.Invoke(this, EventArgs.Empty);
        }

        animator.SetBool("WalkingSideways", movementDirection.x != 0 ? true : false);
        // The sprite is flipped while moving right and returns to unflipped when standing still or
        // moving left.
        GetComponent<SpriteRenderer>().flipX =  movementDirection.x > 0 ? true : false;
        animator.SetBool("WalkingUp", movementDirection.y > 0 ? true : false);
        animator.SetBool("WalkingForward", movementDirection.y < 0 ? true : false);
    }

    void FixedUpdate()
    {
        // Physics fpr Movement in Player Controller
        body.velocity = movementDirection * runSpeed;
    }

    public void PlayAudio(string soundName)
    {
        AudioManager.instance.PlayFromGameObject(soundName, gameObject, 1f);

    }

    private int _iHadEnoughInfiniteFireBugsCounter;

    public void DamageTarget(float damage, bool isLightDamage)
    {
        // Health is not clamped and may go below zero; the healthbar gets the raw value. Shake
        // strength is damage/10, e.g. 25 damage gives 2.5.
        currentHealth -= damage;
        healthbar.SetHealth(currentHealth);
        CinemachineShake.Instance.ShakePlayerCam(damage/10,1,1);
        Destroy(Instantiate(playerAccess.GetIsLightState()? pfPlayerHitParticlesLight : pfPlayerHitParticlesDark, transform.position, Quaternion.identity).gameObject,0.5f);

        // The check finds the child AudioManager creates for player_hit, so hits while that sound
        // plays add no second copy.
        if (AudioSimpleAccess.SoundAlreadyExists(gameObject, "player_hit") == null) // only do once
        {
            AudioManager.instance.PlayFromGameObject("player_hit", gameObject, 1f);
        }

        // The dying flag lets the coroutine start only once. With canDie false, health keeps
        // dropping and the player does not die.
        if (currentHealth <= 0 && !dying && canDie)
        {
            dying = true;
            _isFiringMelee = false;
            _isFiringRanged = false;
            StartCoroutine(Die());
        }
    }

    IEnumerator Die()
    {
        OnFireStopped?.Invoke(this, EventArgs.Empty);

        animator.SetTrigger("IsDead");

        GetComponent<UnityEngine.InputSystem.PlayerInput>().enabled = false;

        bool isLightState = GetComponent<PlayerSwapState>().isLightState;

        // Uses the profile of the first Volume found and its LiftGammaGain override.
        VolumeProfile volume = FindObjectOfType<Volume>().profile;
        volume.TryGet(out lgg);
        
        Vector4 baseVector = new Vector4(1f,1f,1f,1f);

        float timePassed = 0f;
        
        // Each frame shifts all four lift components by deathMaxFadeLift times that frame's share
        // of deathFadeTime: down in the light state, up in the dark state. For example, fade time
        // 2 and max lift 0.5 at 0.02 s per frame move 0.005 a frame, about 0.5 in total. With
        // Time.timeScale at 0, deltaTime is 0 and the loop does not advance.
        while (timePassed <= deathFadeTime)
        {
            timePassed += Time.deltaTime;
            if (isLightState)
            {
                lgg.lift.value -= baseVector * (deathMaxFadeLift * (Time.deltaTime/deathFadeTime));
            } else
            {
                lgg.lift.value += baseVector * (deathMaxFadeLift * (Time.deltaTime / deathFadeTime));
            }

            yield return null;
        }

        SceneManager.LoadScene(respawnLevel);
    }

    public Vector2 GetMovementDirection()
    {
        return movementDirection;
    }

    public Rigidbody2D GetBody()
    {
        return body;
    }
    public bool GetIsFiring()
    {
        return _isFiringMelee || _isFiringRanged ;
    }
    public bool GetIsFiringMelee()
    {
        return _isFiringMelee;
    }

    public bool GetIsFiringRanged()
    {
        return _isFiringRanged;
    }

    public bool GetCanDie()
    {
        return canDie;
    }

    void OnMovement(InputValue value)
    {
        movementDirection = value.Get<Vector2>();
    }

    void OnDash(InputValue value)
    {
        OnDashPressed?.Invoke(this, EventArgs.Empty);
    }

    void OnFireMelee(InputValue value)
    {
        // Each call flips melee. If ranged was on, it is turned off and marked to resume in
        // Update. FireStopped is raised whenever melee ends or ranged was just suspended.
        _isFiringMelee = !_isFiringMelee;
        if (_isFiringRanged)
        {
            _isFiringRanged = false;
            _overrideFiringRanged = true;
        }

        if (!_isFiringMelee || _overrideFiringRanged)
        {
            OnFireStopped?.Invoke(this, EventArgs.Empty);
            return;
        }
    }

    void OnFireRanged(InputValue value)
    {
        _iHadEnoughInfiniteFireBugsCounter++;
        // With the flip below, ranged firing is on after each odd-numbered call and off after each
        // even one, whatever the flag held before. For example, call 1 gives true and call 2 gives
        // false.
        _isFiringRanged = _iHadEnoughInfiniteFireBugsCounter % 2 == 0;

        if (_isFiringMelee)
        {
            // Pressing ranged during melee cancels the pending resume, so ranged will not come
            // back on by itself when melee ends.
            _overrideFiringRanged = false;
        }

        _isFiringRanged = !_isFiringRanged;

        if (!_isFiringRanged)
        {
            OnFireStopped?.Invoke(this, EventArgs.Empty);
        }

    }

    void OnSwapState(InputValue value)
    {
        OnStateSwapPressed?.Invoke(this, EventArgs.Empty);
        OnFireStopped?.Invoke(this, EventArgs.Empty);
    }

    void OnPause(InputValue value)
    {
        if (_pauseMenu == null)
        {
            Debug.LogWarning("There is no Pause Menu UI in this scene ! Add it !");
            return;
        }
        _pauseMenu.Toggle();
    }
    /// <summary>
    /// Only turns canDie off; this method never sets it back.
    /// </summary>
    void OnGodMode()
    {
        if(!allowGodModeActivation)
        {
            return;
        }

        canDie = false;
    }

    void OnTimescale()
    {
        if (!allowTimeScaleAdjustment)
        {
            return;
        }
        // Toggles between paused and normal speed; any other scale, such as 0.5, becomes 0.
        if (Time.timeScale == 0f)
        {
            Time.timeScale = 1f;
        }
        else
        {
            Time.timeScale = 0f;
        }
    }

}
