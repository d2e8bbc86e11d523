/*
 * Runs the boss's attack cycle: spin, then one axe throw, then a laser sequence, then back to
 * Idle. HandleSpin, HandleAxe and HandleLaser each set the attacking animation flag, start the
 * flap sound if it is not already playing, and start the cooldown for that attack. Update reads
 * the State of the BullOfMinosEnemy fetched in Start and polls those cooldowns, advancing
 * SpinToWin to Axetually to FirinMyLaser to Idle as each one reaches zero. FixedUpdate chases the
 * player only during the spin. Start must run before any Handle call, because it creates the
 * cooldowns.
 */
using UnityEngine;

namespace Enemies.BullOfMinos
{
    public class BullOfMinosEnemyAttacks : MonoBehaviour
    {
        private BullOfMinosEnemy _bullOfMinosEnemy;

        public Transform axeRotationCenter;
        public Transform pfBullOfMinosAxe;

        public PlayerCharacter.PlayerAccess playerAccess;
        public float rotationSpeed;

        /// <summary>
        /// Makes sure only one axe is thrown per windup; HandleAxe clears it and Update sets it on
        /// the throw.
        /// </summary>
        private bool _axeThrown;

        public Rigidbody2D rb;

        public Animator animator;

        /// <summary>
        /// Player position taken once in HandleLaser; every laser volley aims at this point, not at
        /// where the player is now.
        /// </summary>
        private Vector2 _oldPlayerPosition;

        public Transform pfLaser;
        /// <summary>
        /// Track which volleys of the current laser attack have fired; HandleLaser resets both.
        /// </summary>
        private bool _fireStarted, _secondFire;
        public float laserDamage;
        public float laserSpeed;
        public float laserAngle;

        public float spinMaxCooldown;

        private Cooldown _spinCooldown;

        public float axeWindupCooldown;

        private Cooldown _axeWindup;

        public float laserTelegraphCooldown;

        private Cooldown _laser;

        /// <summary>
        /// Only starts the animation, sound and spin cooldown; the movement itself happens in
        /// FixedUpdate while the state is SpinToWin.
        /// </summary>
        public void HandleSpin()
        {
            animator.SetBool("IsAttacking", true);
            if (AudioSimpleAccess.SoundAlreadyExists(gameObject, "mino_flying_flap") == null)
            {
                AudioManager.instance.PlayFromGameObject("mino_flying_flap", gameObject);
            }
            CooldownManager.instance.startCooldown(_spinCooldown);
        }

        public void HandleAxe()
        {
            animator.SetBool("IsAttacking", true);
            if (AudioSimpleAccess.SoundAlreadyExists(gameObject, "mino_flying_flap") == null)
            {
                AudioManager.instance.PlayFromGameObject("mino_flying_flap", gameObject);
            }
            // Cleared here so Update throws exactly one axe when this windup cooldown reaches
            // zero.
            _axeThrown = false;
            CooldownManager.instance.startCooldown(_axeWindup);
        }

        public void HandleLaser()
        {
            animator.SetBool("IsAttacking", true);
            if (AudioSimpleAccess.SoundAlreadyExists(gameObject, "mino_flying_flap") == null)
            {
                AudioManager.instance.PlayFromGameObject("mino_flying_flap", gameObject);
            }
            CooldownManager.instance.startCooldown(_laser);
            _oldPlayerPosition = playerAccess.GetPosition();
            _fireStarted = false;
            _secondFire = false;
        }

        /// <summary>
        /// Called every frame in FirinMyLaser and fires three volleys keyed to the laser cooldown:
        /// one straight shot on the first frame while it is still running, two shots at plus and
        /// minus half of laserAngle once between 60% and 40% of it remains, and three shots at
        /// -laserAngle, 0 and +laserAngle when it hits zero. For example, with a 2 s cooldown the
        /// second volley fires on the first frame that has between 1.2 s and 0.8 s left.
        /// </summary>
        private void FireLaser()
        {
            // If the cooldown is already zero on the first call, this straight shot is skipped and
            // the final three-shot volley fires at once.
            if (!_fireStarted && _laser.currentCooldown != 0f)
            {
                _fireStarted = true;
                var direction = (_oldPlayerPosition - (Vector2)transform.position).normalized;
                FireLaserProjectile(direction);
                AudioManager.instance.PlayFromGameObject("mino_laser_projectile", this.gameObject);
            }
            else if ( !_secondFire && _laser.currentCooldown / _laser.maxCooldown < 0.6
                    && _laser.currentCooldown / _laser.maxCooldown > 0.4)
            {
                _secondFire = true;
                var direction = (_oldPlayerPosition - (Vector2)transform.position).normalized;
                FireLaserProjectile(rotateVector2D(direction, laserAngle / 2));
                FireLaserProjectile(rotateVector2D(direction, -laserAngle / 2));
                AudioManager.instance.PlayFromGameObject("mino_laser_projectile", this.gameObject);
            }
            else if (_laser.currentCooldown == 0f)
            {
                var direction = (_oldPlayerPosition - (Vector2)transform.position).normalized;
                FireLaserProjectile(rotateVector2D(direction, laserAngle));
                FireLaserProjectile(rotateVector2D(direction, 0));
                FireLaserProjectile(rotateVector2D(direction, -laserAngle));
                AudioManager.instance.PlayFromGameObject("mino_laser_projectile", this.gameObject);
                animator.SetBool("IsAttacking", false);
                // Leaving FirinMyLaser is what stops Update from calling this again and firing the
                // last volley every frame.
                _bullOfMinosEnemy.ChangeState(BossState.Idle);
            }
        }

        /// <summary>
        /// Spawns at the boss, rotates the sprite to the direction's angle minus 90 degrees, gives
        /// it velocity direction times laserSpeed, and removes it after 10 seconds if nothing has
        /// destroyed it.
        /// </summary>
        private void FireLaserProjectile(Vector2 direction)
        {
            var projectile = Instantiate(pfLaser, transform.position, Quaternion.identity).gameObject;
            projectile.transform.eulerAngles = new Vector3(0, 0, tools.getAngleFromVectorFloat(direction)-90f);
            projectile.GetComponent<LaserProjectile>().InitProjectile(direction * laserSpeed, laserDamage, playerAccess);
            Destroy(projectile, 10f);
        }

        private void Update()
        {
            // Worked out every frame but used only by the axe throw.
            var direction = (playerAccess.GetPosition() - (Vector2)_bullOfMinosEnemy.transform.position).normalized;
            switch (_bullOfMinosEnemy.State)
            {
                // Stops movement and zeroes every attack timer while dead.
                case BossState.Dead:
                    rb.velocity = Vector2.zero;
                    _spinCooldown.currentCooldown = 0f;
                    _axeWindup.currentCooldown = 0f;
                    _laser.currentCooldown = 0f;
                    break;
                case BossState.SpinToWin:
                    if (AudioSimpleAccess.SoundAlreadyExists(gameObject, "mino_flying_flap") == null)
                    {
                        AudioManager.instance.PlayFromGameObject("mino_flying_flap", gameObject);
                    }
                    // Velocity is zeroed here because FixedUpdate stops setting it once the state
                    // leaves SpinToWin, and the body would otherwise keep its last chase speed.
                    if (_spinCooldown.currentCooldown == 0f)
                    {
                        rb.velocity = Vector2.zero;
                        _bullOfMinosEnemy.ChangeState(BossState.Axetually);
                        this.animator.SetBool("IsAttacking", false);
                    }
                    break;
                case BossState.Axetually:
                    if (AudioSimpleAccess.SoundAlreadyExists(gameObject, "mino_flying_flap") == null)
                    {
                        AudioManager.instance.PlayFromGameObject("mino_flying_flap", gameObject);
                    }
                    // The _axeThrown check stops a second axe on the same frame the windup ends,
                    // before the state change takes effect.
                    if (_axeWindup.currentCooldown == 0f && !_axeThrown)
                    {
                        _axeThrown = true;
                        var axe = Instantiate(pfBullOfMinosAxe, transform.position, Quaternion.identity).GetComponent<AxeHitTrigger>();
                        axe.SetDirection(direction);
                        axe.Flying = true;
                        axe.PlayerAccess = playerAccess;
                        Destroy(axe.gameObject, 10f);
                        _bullOfMinosEnemy.ChangeState(BossState.FirinMyLaser);
                        this.animator.SetBool("IsAttacking", false);
                        if (AudioSimpleAccess.SoundAlreadyExists(gameObject, "mino_axe_throw") == null)
                        {
                            AudioManager.instance.PlayFromGameObject("mino_axe_throw", gameObject);
                        }
                    }
                    break;
                case BossState.FirinMyLaser:
                    if (AudioSimpleAccess.SoundAlreadyExists(gameObject, "mino_flying_flap") == null)
                    {
                        AudioManager.instance.PlayFromGameObject("mino_flying_flap", gameObject);
                    }
                    FireLaser();
                    break;
                default:
                    break;
            }
        }

        void FixedUpdate()
        {
            // Chases the player at movementSpeed but stands still once within 1.3 units, and turns
            // the axe pivot by rotationSpeed degrees on each physics step.
            if (_bullOfMinosEnemy.State == BossState.SpinToWin)
            {
                var direction = (playerAccess.GetPosition() - (Vector2)_bullOfMinosEnemy.transform.position).normalized;
                var finalDir = direction * _bullOfMinosEnemy.movementSpeed;

                rb.velocity = Vector2.Distance(playerAccess.GetPosition(), (Vector2)_bullOfMinosEnemy.transform.position) > 1.3
                    ? finalDir
                    : Vector2.zero;

                axeRotationCenter.Rotate(0, 0, rotationSpeed);
            }
        }

        void Start()
        {
            _bullOfMinosEnemy = GetComponent<BullOfMinosEnemy>();

            // The second argument is 0 for all three, and each cooldown only runs once a Handle
            // method passes it to CooldownManager.startCooldown.
            _spinCooldown = new Cooldown(spinMaxCooldown, 0f);
            _axeWindup = new Cooldown(axeWindupCooldown, 0);
            _laser = new Cooldown(laserTelegraphCooldown, 0);

            // The axe trigger under this object needs the player reference before it can deal any
            // hits.
            GetComponentInChildren<AxeHitTrigger>().PlayerAccess = playerAccess;
        }

        /// <summary>
        /// Rotates counterclockwise by angle degrees with the standard 2D rotation matrix; for
        /// example (1,0) rotated by 90 gives (0,1).
        /// </summary>
        private Vector2 rotateVector2D(Vector2 vector, float angle)
        {
            var sin = Mathf.Sin(angle*Mathf.Deg2Rad);
            var cos = Mathf.Cos(angle*Mathf.Deg2Rad);

            var tx = vector.x;
            var ty = vector.y;
            return new Vector2((cos * tx) - (sin * ty), (sin * tx) + (cos * ty));
        }
    }
}
