/*
 * Melee weapon that fires the "LightMelee" animator trigger. On each shot it rotates and moves an
 * animation transform to face along the attack direction, fires the trigger, and runs
 * tools.MeleeAttack with the weapon's range, damage, layers and parry particle. An optional debug
 * flag also draws the attack area. The constructor makes the cooldown from the fire cooldown;
 * OnShoot does not check it itself.
 */
using Managers.Weapons;
using UnityEngine;

namespace PlayerCharacter.Weapons
{
    public class LightMeleeWeapon : Object, IWeapon
    {
        public LightMeleeWeapon(float damage, float fireCooldown, LayerMask enemyLayers, float attackRange,
            Animator animator, Transform animationSource, bool debugAttack, Transform parryParticle)
        {
            Damage = damage;
            FireCooldown = fireCooldown;
            EnemyLayers = enemyLayers;
            AttackRange = attackRange;
            Animator = animator;
            AnimationSource = animationSource;
            DebugAttack = debugAttack;
            ParryParticle = parryParticle;

            // Built once from the constructor argument, so later writes to FireCooldown leave this
            // cooldown unchanged.
            ShootCooldown = new Cooldown(fireCooldown);
        }

        /// <summary>
        /// Explicitly implemented, so callers must hold the weapon as IWeapon to shoot with it.
        /// </summary>
        void IWeapon.OnShoot(Vector3 playerPosition, Vector3 attackDirection, bool isHostile)
        {
            // The source is turned to face against attackDirection and placed at the player plus
            // that vector; direction (1,0) puts it 1 unit to the right.
            float angle = tools.getAngleFromVectorFloat(-attackDirection);
            AnimationSource.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
            AnimationSource.position = playerPosition + attackDirection;

            Animator.SetTrigger("LightMelee");

            // Passes true as the sixth argument, where DarkMeleeWeapon passes false; everything
            // else in the call matches.
            tools.MeleeAttack(playerPosition, attackDirection, AttackRange,
                EnemyLayers, Damage, true, ParryParticle);
            if (DebugAttack)
            {
                tools.DrawMeleeAttack(AttackRange, playerPosition, attackDirection);
            }
        }

        public void StopShooting()
        {
            return;
        }

        public Transform PfPosition { get; set; }
        public Cooldown ShootCooldown { get; set; }
        public float FireCooldown { get; set; }
        public float Damage { get; set; }
        /// <summary>
        /// Set only in the constructor and read-only after that.
        /// </summary>
        private float AttackRange { get; }
        private LayerMask EnemyLayers { get; }
        private Animator Animator { get; }
        private bool DebugAttack { get; set; }
        private Transform AnimationSource { get; set; }
        private Transform ParryParticle { get; }
    }
}
