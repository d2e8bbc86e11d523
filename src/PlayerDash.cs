/*
 * Handles the dash input for both player forms. In light form it moves the player a fixed distance
 * along the movement direction. In dark form it starts a timed speed boost during which a capsule
 * hitbox replaces the box hitbox. Start subscribes to the dash event and builds three cooldowns
 * that CooldownManager counts down; a dash acts only when its cooldown is at zero and then
 * restarts it. Update keeps the dark dash running until the duration cooldown reaches zero.
 */
using UnityEngine;
using System.Collections;


public class PlayerDash : MonoBehaviour
{
    private PlayerCharacter.PlayerAccess playerAccess;
    public Transform pfDarkDashParticles;
    public Transform pfLightDashParticles;

    public Animator DashAnimator;

    [Header("DarkDash")]
    private Cooldown DarkDash;
    private Cooldown DarkDashDurationCooldown;
    private CapsuleCollider2D DarkDashHitboxCollider;
    private BoxCollider2D DefaultHitboxCollider;
    public bool DarkIsDashing;
    public float DarkDashCooldown;      //The cooldown for the Dash Ability
    public float DarkDashDuration;      //The time the speed boost is applied
    public float DarkDashSpeed;         //The Speed to which the Player is set when dashing

    [Header("LightDash")]
    private Cooldown LightDash;
    public float LightDashCooldown;     //The cooldown for the Dash Ability
    public float LightDashDistance;     //The distance the Player is moved when dashing

    void Start()
    {
        playerAccess = GetComponent<PlayerCharacter.PlayerAccess>();
        GetComponent<PlayerCharacterMain>().OnDashPressed += playerCharacter_OnDash;

        DarkDash = new Cooldown(DarkDashCooldown, 0f, "Dark Dash Cooldown");
        LightDash = new Cooldown(LightDashCooldown, 0f, "Light Dash Cooldown");
        DarkDashDurationCooldown = new Cooldown(DarkDashDuration, 0f, "Dark Dash Duration");
        DarkDashHitboxCollider = GetComponent<CapsuleCollider2D>();
        DefaultHitboxCollider = GetComponent<BoxCollider2D>();

        // The capsule starts disabled unless DarkIsDashing was set in the inspector; the box
        // collider is left as it is until a dash ends.
        DarkDashHitboxCollider.enabled = DarkIsDashing;

    }

    void Update()
    {
        if (DarkIsDashing)
        {

            playerAccess.SetRunSpeed(DarkDashSpeedFunction());

            // The dash ends when the duration cooldown, started together with the dash in
            // playerCharacter_DarkDash, reaches exactly zero.
            if (DarkDashDurationCooldown.currentCooldown == 0)
            {
                DarkIsDashing = false;
                playerAccess.ResetRunSpeed();
            }

            // These run after the end check, so the frame that ends the dash already switches back
            // to the box hitbox; once DarkIsDashing is false, Update touches neither collider.
            DarkDashHitboxCollider.enabled = DarkIsDashing;
            DefaultHitboxCollider.enabled = !DarkIsDashing;
        }
    }

    private void playerCharacter_OnDash(object sender, System.EventArgs e)
    {
        if (playerAccess.GetIsLightState() == true)
        {
            playerCharacter_LightDash();
        }
        else
        {
            playerCharacter_DarkDash();
        }

    }

    private void playerCharacter_DarkDash()
    {
        if (DarkDash.currentCooldown == 0f)
        {
            DashAnimator.SetTrigger("IsDashing");
            DarkIsDashing = true;

            CooldownManager.instance.startCooldown(DarkDash);
            CooldownManager.instance.startCooldown(DarkDashDurationCooldown);
            // Particles spawn ahead of the player at 1.75 times the capsule's offset and are
            // parented to the player so they follow the dash.
            Transform particle = Instantiate(pfDarkDashParticles, gameObject.transform.position + (Vector3)DarkDashHitboxCollider.offset * 1.75f, Quaternion.identity, transform);
            var ParticleScript = particle.GetComponentInChildren<ParticleSystem>();

            var ParticleShape = ParticleScript.main;
            // The duration is set before Play so the emission lasts as long as the speed boost.
            ParticleShape.duration = DarkDashDuration;
            ParticleScript.Play();

            Destroy(ParticleScript.transform.parent.gameObject, DarkDashCooldown + 0.5f);

            playerAccess.SetRunSpeed(DarkDashSpeedFunction());
        }
    }
    private float DarkDashSpeedFunction()
    {
        float remainingCooldown = 1f - DarkDashDurationCooldown.currentCooldown / DarkDashDurationCooldown.maxCooldown; // [0,1] Dash time passed. 
        float time = Mathf.Max(1 / (9f * remainingCooldown * remainingCooldown + 1f),
            -Mathf.Exp(50 * (remainingCooldown - 0.5f) + 1));
        float defaultSpeed = playerAccess.GetDefaultPlayerSpeed();

        return DarkDashSpeed;
    }

    private void playerCharacter_LightDash()
    {
        if (LightDash.currentCooldown == 0f)
        {
            // The dash sound is skipped while a light_dash sound is still attached to the player,
            // so rapid dashes don't stack it.
            if (AudioSimpleAccess.SoundAlreadyExists(transform.gameObject, "light_dash") == null)
            {
                AudioManager.instance.PlayFromGameObject("light_dash", transform.gameObject, 1f);
            }

            DashAnimator.SetTrigger("IsDashing");

            StartCoroutine(FadeLightDashParticle(Instantiate(pfLightDashParticles, gameObject.transform.position, Quaternion.identity).GetComponent<SpriteRenderer>()));

            CooldownManager.instance.startCooldown(LightDash);
            Vector2 movementDir = playerAccess.GetMovementDirection();
            // The offset is LightDashDistance times the movement direction. With distance 3 and
            // direction (1,0) the player lands 3 units to the right; a zero direction leaves the
            // player in place, though the cooldown has already started.
            Vector2 lightDir = LightDashDistance * movementDir;
            Vector2 newPosition = playerAccess.GetPosition() + lightDir;
            playerAccess.SetPosition(newPosition);

            playerAccess.BoDResetBallAfterTeleport();
        }
    }
    /// <summary>
    /// Lowers the sprite's alpha by 0.05 per physics step, so a fully opaque sprite needs 20 steps.
    /// The count cap ends the loop after at most 101 steps even if alpha never lands exactly on 0,
    /// and the object is destroyed either way.
    /// </summary>
    IEnumerator FadeLightDashParticle(SpriteRenderer spriteRenderer)
    {
        int count = 0;
        while (spriteRenderer.color.a != 0 && count <= 100)
        {
            count++;
            Color color = spriteRenderer.color;
            color.a -= 0.05f;
            spriteRenderer.color = color;
            yield return new WaitForFixedUpdate();
        }
        Destroy(spriteRenderer.gameObject);
    }
}
