/*
 * Turns fire presses into shots. Each press picks the melee or ranged weapon from WeaponManager
 * and returns early while that weapon's cooldown runs. Otherwise it starts the cooldown, plays
 * sound and orb animation, and calls OnShoot toward the mouse. Melee shots start at the player's
 * position; ranged shots start at the origin from BoDCalculateShootingOrigin. Releasing fire
 * removes the light_range sound, stops the ranged weapon and deactivates the ball.
 */
using UnityEngine;
using Managers.Weapons;

public class PlayerFire : MonoBehaviour
{
    private PlayerCharacter.PlayerAccess _playerAccess;

    public IWeapon activeWeapon;

    public Animator orbAnimator;

    void Start()
    {
        var playerCharacter = GetComponent<PlayerCharacterMain>();
        playerCharacter.OnFirePressed += PlayerCharacter_OnFire;
        playerCharacter.OnFireStopped += PlayerCharacter_OnFireStopped;
        
        _playerAccess = GetComponent<PlayerCharacter.PlayerAccess>();
    }

    private void PlayerCharacter_OnFire(object sender, System.EventArgs eventArgs)
    {
        var isFiringMelee = _playerAccess.GetIsFiringMelee();
        var (meleeWeapon, rangedWeapon) = WeaponManager.Instance.GetActive();

        if (isFiringMelee)
        {
            // The light ranged weapon is stopped even when the melee weapon is still cooling down,
            // because this runs before the cooldown check.
            WeaponManager.Instance._lightRangedWeapon.StopShooting();
            activeWeapon = meleeWeapon;
        }
        else
        {
            activeWeapon = rangedWeapon;
        }

        if (activeWeapon.ShootCooldown.currentCooldown != 0f) { return; }
        CooldownManager.instance.startCooldown(activeWeapon.ShootCooldown);
        // The mouse position is reduced to x and y so the direction math below stays in 2D.
        Vector3 tempTargetPos = InputManager.instance.getMousePosition(false);
        Vector2 targetPos = new Vector2(tempTargetPos.x, tempTargetPos.y);
        
        Vector3 shootingDir;
        Vector2 shootingOrigin;
        if (isFiringMelee)
        {
            if (_playerAccess.GetIsLightState())
            {
                AudioManager.instance.PlayFromGameObject("light_melee", transform.gameObject, 1f);
            }
            else
            {
                AudioManager.instance.PlayFromGameObject("dark_melee", transform.gameObject, 1f);
            }
            var activeSwingCharacter = _playerAccess.GetPosition();
            
            shootingDir = targetPos - activeSwingCharacter;
            shootingOrigin = activeSwingCharacter;
        }
        else
        {
            if (_playerAccess.GetIsLightState())
            {
                // The light_range sound starts only if none is attached already; dark ranged fire
                // plays no sound here.
                if (AudioSimpleAccess.SoundAlreadyExists(transform.gameObject, "light_range") == null)
                {
                    AudioManager.instance.PlayFromGameObject("light_range", transform.gameObject, 1f);
                }
            }
            orbAnimator.SetBool("IsFiring", true);
            
            var activeSwingCharacter = _playerAccess.BoDGetPositionGlobal();

            shootingDir = targetPos - activeSwingCharacter; // Direction with magnitude, is needed for calculations here 
            shootingOrigin = _playerAccess.BoDCalculateShootingOrigin(shootingDir);
            
            _playerAccess.BoDActivateBall();
        }

        // Shoot in the direction of the mouse
        bool isHostile = false;
        // Only the normalized direction is passed on; isHostile false marks the projectile as the
        // player's.
        activeWeapon.OnShoot(shootingOrigin, shootingDir.normalized, isHostile);
    }

    private void PlayerCharacter_OnFireStopped(object sender, System.EventArgs eventArgs)
    {
        if (AudioSimpleAccess.SoundAlreadyExists(transform.gameObject, "light_range") != null)
        {
            Destroy(AudioSimpleAccess.SoundAlreadyExists(transform.gameObject, "light_range"));
        }

        orbAnimator.SetBool("IsFiring", false);

        WeaponManager.Instance._lightRangedWeapon.StopShooting();
        _playerAccess.BoDDeactivateBall();
    }


}
