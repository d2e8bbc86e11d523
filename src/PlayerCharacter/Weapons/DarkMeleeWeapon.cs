/*
 * Melee weapon that fires the "DarkMelee" animator trigger. On each shot it turns and places an
 * animation transform along the attack direction, fires the trigger, and runs tools.MeleeAttack
 * with the weapon's range, damage, enemy layers and parry particle. It can also draw the attack
 * area for debugging. The constructor builds the cooldown object from the fire cooldown, but
 * OnShoot itself does not consult it.
 */
using Managers.Weapons;
using UnityEngine;

namespace PlayerCharacter.Weapons
{
    public class DarkMeleeWeapon : Object, IWeapon
    {
        public DarkMeleeWeapon(float damage, float fireCooldown, LayerMask enemyLayers, float attackRange,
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

            // The Cooldown gets the constructor's value; setting FireCooldown later does not
            // rebuild it.
            ShootCooldown = new Cooldown(fireCooldown);
        }

        /// <summary>
        /// Explicit interface implementation, so OnShoot can only be called through an IWeapon
        /// reference.
        /// </summary>
        void IWeapon.OnShoot(Vector3 playerPosition, Vector3 attackDirection, bool isHostile)
        {
            // The animation source faces opposite the attack direction and sits one
            // attackDirection length from the player; direction (0,2) places it 2 units above.
            float angle = tools.getAngleFromVectorFloat(-attackDirection);
            AnimationSource.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
            AnimationSource.position = playerPosition + attackDirection;

            Animator.SetTrigger("DarkMelee");

            // The sixth argument, false, is the only difference from LightMeleeWeapon's attack
            // call, which passes true.
            tools.MeleeAttack(playerPosition, attackDirection, AttackRange,
                EnemyLayers, Damage, false, ParryParticle);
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
        /// Getter-only properties, fixed by the constructor for the weapon's whole life.
        /// </summary>
        private float AttackRange { get; }
        private LayerMask EnemyLayers { get; }
        private Animator Animator { get; }
        private bool DebugAttack { get; set; }
        private Transform AnimationSource { get; set; }
        private Transform ParryParticle { get; }
    }
}
