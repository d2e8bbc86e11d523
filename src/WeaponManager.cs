/*
 * Singleton that holds the inspector tuning for four player weapons, builds them in Start, and
 * returns the melee and ranged pair for the player's current light or dark state. The weapon
 * fields are null until Start has run, so a GetActive call before that returns nulls.
 */
using UnityEngine;
using Managers.Weapons;
using PlayerCharacter;
using PlayerCharacter.Weapons;

public class WeaponManager : MonoBehaviour
{
    /// <summary>
    /// Passed to the light ranged weapon and read by GetActive to pick the light or dark pair.
    /// </summary>
    public PlayerAccess _playerAccess;
    public static WeaponManager Instance;
    //RANGED WEAPONS

        [Header("DarkRangedWeapon")]
        public IWeapon _darkRangedWeapon;
        public Transform PfDarkRangedWeapon;
        public float DarkRangedWeaponDamage;
        public float DarkRangedWeaponMaxDamage;
        public float DarkRangedWeaponFireRate;
        public float DarkRangedWeaponBulletSpeed;

        [Header("LightRangedWeapon")]
        public IWeapon _lightRangedWeapon;
        public Transform PfLightRangedWeapon;
        public float LightRangedWeaponDamage;
        public float LightRangedWeaponFireRate;
        public GameObject lightParticleStart;
        public GameObject lightParticleEnd;

    //MELEE WEAPONS

        [Header("DarkMeleeWeapon")]
        public IWeapon _darkMeleeWeapon;
        public float DarkMeleeWeaponDamage;
        public float DarkMeleeWeaponFireRate;
        public float DarkMeleeWeaponAttackRange;

        [Header("LightMeleeWeapon")]
        public IWeapon _lightMeleeWeapon;
        public float LightMeleeWeaponDamage;
        public float LightMeleeWeaponFireRate;
        public float LightMeleeWeaponAttackRange;



    public LayerMask EnemyLayers;
    public Animator MeleeAnimator;
    public Transform animationSource;
    public Transform lightParryParticle;
    public Transform darkParryParticle;
    
    public bool debugAttackMode;
    
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(this);
        }
    }

   
    void Start()
    {
        // The argument order is position, damage, fire rate, bullet speed, then max damage last.
        _darkRangedWeapon = new DarkRangedWeapon(
            pfPosition: PfDarkRangedWeapon,
            DarkRangedWeaponDamage,
            DarkRangedWeaponFireRate,
            DarkRangedWeaponBulletSpeed,
            DarkRangedWeaponMaxDamage);

        // Both melee weapons share the enemy layers, animator, animation source and debug flag;
        // only their damage, rate, range and parry particle differ.
        _darkMeleeWeapon = new DarkMeleeWeapon(DarkMeleeWeaponDamage, DarkMeleeWeaponFireRate, EnemyLayers, DarkMeleeWeaponAttackRange, MeleeAnimator, animationSource, debugAttackMode,darkParryParticle);

        // Only the light ranged weapon receives the start and end particles and the player access.
        _lightRangedWeapon = new LightRangedWeapon(PfLightRangedWeapon, LightRangedWeaponDamage, LightRangedWeaponFireRate, lightParticleStart, lightParticleEnd, _playerAccess);

        _lightMeleeWeapon = new LightMeleeWeapon(LightMeleeWeaponDamage, LightMeleeWeaponFireRate, EnemyLayers, LightMeleeWeaponAttackRange, MeleeAnimator, animationSource, debugAttackMode, lightParryParticle);

    }

    /// <summary>
    /// Returns the dark pair whenever GetIsLightState is false, otherwise the light pair.
    /// </summary>
    public (IWeapon meleeWeapon, IWeapon rangedWeapon) GetActive()
    {
        if (!_playerAccess.GetIsLightState())
        {
            return (_darkMeleeWeapon, _darkRangedWeapon);
        } 
        else { 
            return (_lightMeleeWeapon, _lightRangedWeapon); 
        }
    }
}
