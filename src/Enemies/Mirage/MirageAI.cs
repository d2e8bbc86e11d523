using System;
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Random = UnityEngine.Random;

namespace Enemies.Mirage
{
    /// <summary>
    /// Boss with two phases. Phase one spins the mirror orbits and fires on cooldowns. Once health
    /// falls to half, the transition shatters the mirrors. Phase two is a state machine of move,
    /// parry sequence, stagger and bullet hell, driven from FixedUpdate.
    /// </summary>
    public class MirageAI : EnemieBase
    {
        public BossState bossState = BossState.Idle;
        public enum BossState
        {
            FullStop,
            Idle,
            Moving,
            AtTarget,
            InSequence,
            Staggered,
            StartBulletHell,
            InBulletHell,
            DoTheDying
        };

        public enum Bossphase
        {
            PhaseOne,
            Transition,
            PhaseTwo
        };

        /// <summary>
        /// Advances only forward, PhaseOne to Transition to PhaseTwo. Damage is accepted only in
        /// PhaseOne; after that, health changes only through ParryHit.
        /// </summary>
        public Bossphase phase;
        public float OnLoadActivateCooldown;
        public PlayerCharacter.PlayerAccess playerAccess;
        public Transform body;
        public Transform innerOrbit;
        public Transform outerOrbit;
        public Healthbar healthbar;
        public Transform pfBullet;
        public Transform pfspamBullet;
        public Transform pfhellBullet;
        public Transform pftrailBullet;
        public Transform bulletSpawn;
        public Transform Waypoints;
        public Transform rune;
        public float standStillTime;

        //moving
        public float moveSpeed;
        private bool _accessInit;
        //angularVelocity, wenn wir noch einen drehen soll der Boss schwer werden
        public float innerAngularVelocity;
        public float outerAngularVelocity;
        //Cooldowns
        public float bulletDespawnTimer;

        public float bulletCooldown;
        public float bulletSpeed;
        public float bulletDamage;
        private bool alive;
        public float spambulletDespawnTimer;
        public float spambulletCooldown;
        public float spambulletSpeed;
        public float spambulletDamage;
        public float trailbulletDespawnTimer;
        public float trailbulletCooldown;
        public float trailbulletSpeed;
        public float trailbulletDamage;
        public float sequencebulletDespawnTimer;
        public float sequencebulletCooldown;
        public float sequencebulletSpeed;
        public float sequencebulletDamage;
        public float sequenceDelay;
        public float hellbulletDespawnTimer;
        public float hellbulletCooldown;
        public float hellbulletSpeed;
        public float hellbulletDamage;
        public float hellspinSpeed;
        public int hellRayCount;
        public float turnThreshold;

        public Cooldown ShootCooldown; //These are different Cooldowns for different bullets (sorry i keep them in one file)
        public Cooldown spamShootCooldown;
        public Cooldown sequenceShootCooldown;
        public Cooldown hellShootCooldown;
        public Cooldown trailShootCooldown;
        public int BulletHellLifes;
        public float parryBulletDelay;
        public Volume GlobalVolume;

        //Sequence Shizzle

        public int[] hitSequence;

        public int[] seq1;
        public int[] seq2;
        public int[] seq3;

        public int[] checkSeq1;
        public int[] checkSeq2;
        public int[] checkSeq3;
        /// <summary>
        /// Sets both the number of parry sequences and the index bound for seqArr and checkSeqArr.
        /// Each of those holds three entries, so this must stay at 3 or below.
        /// </summary>
        private int maxStaggerCount = 3;
        public int staggerCount;

        /// <summary>
        /// Filled in Start from seq1..seq3 and checkSeq1..checkSeq3. staggerCount is the index, so
        /// the sequence in use advances by one with each successful parry.
        /// </summary>
        public int[][] seqArr = new int[3][];
        public int[][] checkSeqArr = new int[3][];

        #region Unity

        private List<Transform> WaypointList;
        private ChromaticAberration PPAberration;
        public Animator animator;
        private Vector3 recentPosition;
        private Vector3 nextPosition;


        private Cooldown _activateCooldown;
        public override void Start()
        {
            base.Start();
            IDMirrors(innerOrbit);
            IDMirrors(outerOrbit);
            InitWaypoints(Waypoints);
            recentPosition = transform.position;
            GlobalVolume.profile.TryGet(out PPAberration);

            healthbar.SetMaxheath(maxHealth);
            // Each Cooldown is built in Start from the inspector value. Edits to bulletCooldown
            // and the related fields at runtime have no effect after this point.
            ShootCooldown = new Cooldown(bulletCooldown, 0, "");
            spamShootCooldown = new Cooldown(spambulletCooldown, 0, "");
            sequenceShootCooldown = new Cooldown(sequencebulletCooldown, 0, "");
            hellShootCooldown = new Cooldown(hellbulletCooldown, 0, "");
            trailShootCooldown = new Cooldown(trailbulletCooldown, 0, "");

            _activateCooldown = new Cooldown(OnLoadActivateCooldown, 0, "Mirage: Cooldown when do start doing things.");
            
            // These slots are only filled here. A null seq or checkSeq in the inspector throws
            // later, when the sequence at that index is used.
            seqArr[0] = seq1;
            seqArr[1] = seq2;
            seqArr[2] = seq3;
            checkSeqArr[0] = checkSeq1;
            checkSeqArr[1] = checkSeq2;
            checkSeqArr[2] = checkSeq3;
        }
        #region Damage

        /// <summary>
        /// Any hit that takes health to half or below is clamped to exactly half. This way the
        /// overflow of a large hit never carries into phase two.
        /// </summary>
        public override void DamageTarget(float damage, bool isLightProjectile)
        {
            if (phase == Bossphase.PhaseOne)
            {
                base.DamageTarget(damage, isLightProjectile);

                healthbar.SetHealth(currentHealth);

                // With maxHealth 100, a 70 damage hit from 60 health leaves health at 50 rather
                // than -10, and the phase becomes Transition.
                if (currentHealth <= maxHealth / 2
                    && phase == Bossphase.PhaseOne)
                {
                    currentHealth = maxHealth / 2;
                    healthbar.SetHealth(currentHealth);
                    phase = Bossphase.Transition;
                }
            }
        }

        #endregion
        
        #region unused
        void Update()
        {
        }

        #endregion

        void FixedUpdate()
        {
            // One-time setup on the first physics step. The activation delay starts here rather
            // than in Start, so it counts from the first FixedUpdate.
            if (!_accessInit)
            {
                alive = true;
                _accessInit = true;
                
                CooldownManager.instance.startCooldown(_activateCooldown);
            }

            // Nothing, including phase logic, runs until the load cooldown has reached exactly
            // zero.
            if(_activateCooldown.currentCooldown != 0)
                return;
            
            
            if(phase == Bossphase.PhaseOne) {
                //Moving. The Inner and outer orbits are Objects with the mirrors as children. If you want to rotate faster or slower change the rotation values in the inspector
                TurnOrbits(innerAngularVelocity, outerAngularVelocity);

                //Automatic Fire Straight Projectiles
                FireProjectiles();

                //Automatic Fire Random Projectiles
                FireRandomProjectiles();

                // Aberration grows as health drops. At half health (75 of 150) the intensity is
                // 0.5, the most phase one can reach.
                PPAberration.intensity.value = 1 - currentHealth / maxHealth;

                PPAberration.intensity.value = 1 - currentHealth / maxHealth;
                return;
            }

            if(phase == Bossphase.Transition) {
                // Runs for exactly one frame. The mirrors are shattered once, then the phase moves
                // to PhaseTwo on the same step.
                PPAberration.intensity.value = 0;

                ShatterMirrors(innerOrbit);
                ShatterMirrors(outerOrbit);
                phase = Bossphase.PhaseTwo;
                return;
            }

            //phase 2
            if (phase != Bossphase.PhaseTwo) return;
            
            //Statemachine
            if (bossState == BossState.Idle) {
                bossState = BossState.Moving;
                // If the random pick is within 0.5 of the boss, the next waypoint is used instead,
                // wrapping around. With one waypoint, the boss can still pick its own spot.
                var index = Random.Range(0, WaypointList.Count);
                var waypoint = WaypointList[index];
                waypoint = Vector3.Distance(waypoint.position, transform.position) >= 0.5
                    ? waypoint
                    : WaypointList[(index + 1) % WaypointList.Count];
                // ShootTrail reads recentPosition and nextPosition for the wave direction, so both
                // must be set before the move coroutine starts.
                recentPosition = transform.position;
                nextPosition = waypoint.position;
                StartCoroutine(MoveToTargetCoroutine(waypoint));
            } else if (bossState == BossState.AtTarget) {
                // The state changes before the coroutines start. SequenceNoiseCoroutine loops only
                // while the state is InSequence, so this order keeps it running.
                bossState = BossState.InSequence;
                StartCoroutine(AttackSequenceCoroutine());
                StartCoroutine(SequenceNoiseCoroutine());
            } else if (bossState == BossState.StartBulletHell) {
                bossState = BossState.InBulletHell;
                StartCoroutine(BulletHellCoroutine());
            } else switch (bossState) {
                //Nach einem Sequence Staggert Bossgegen Wand
                case BossState.Staggered:
                    Debug.Log("Staggered");
                    bossState = BossState.Idle;

                    // After the third successful parry sequence, the boss skips Idle and goes into
                    // the bullet hell.
                    if (staggerCount >= maxStaggerCount) {
                        bossState = BossState.StartBulletHell;
                    }
                    break;
                case BossState.DoTheDying:
                    // DoTheDying is checked every step, but Die returns early after the first call
                    // because of the alive flag.
                    animator.SetTrigger("IsDead");
                    Die();
                    break;
            }
        }

        #endregion

        #region Death und Functions

        public override void Die()
        {
            // Guards against repeat calls from the DoTheDying state on later physics steps.
            if (!alive)
            {
                return;
            }
            
            alive = false;
            
            CinemachineShake.Instance.ShakePlayerCam(4f, 3f, 2f);

            FindObjectOfType<MusicPlayer>().bossDefeated = true;

            AudioManager.instance.PlayFromLocation("mirage_death", transform.position, 1);
            
            var offset = new Vector3(0f, 0f, 0f);
            // The rune is placed at the boss's position and shown before the boss object is
            // destroyed.
            rune.transform.position = transform.position + offset;
            rune.gameObject.SetActive(true);

            Destroy(healthbar.gameObject);
            Destroy(gameObject);
        }

        /// <summary>
        /// Rotates each orbit by a fixed number of degrees per call. Since it runs in FixedUpdate,
        /// the speed is per physics step, not per second.
        /// </summary>
        public void TurnOrbits(float innerAngularVelocity, float outerAngularVelocity)
        {
            var angularSpeed = new Vector3(0f, 0f, 1f);
            innerOrbit.Rotate(angularSpeed, innerAngularVelocity);
            outerOrbit.Rotate(angularSpeed, outerAngularVelocity);
        }

        /// <summary>
        /// Fire straight Projectiles towards the player and set their light/dark value, as well as their deleting
        /// time and update the Projectile prefab
        /// </summary>
        public void FireProjectiles()
        {
            var bulletSpawnPos = (Vector2)bulletSpawn.transform.position;
            var shootingDirection = playerAccess.GetPosition() - bulletSpawnPos;
            const bool isHostile = true;
            // The colour is rolled even when the cooldown blocks the shot. It is only used once
            // the cooldown check passes.
            var isLightProjectile = Random.value >= 0.5;

            if (ShootCooldown.currentCooldown != 0)
            {
                return;
            }
            CooldownManager.instance.startCooldown(ShootCooldown);
            var bullet = Instantiate(pfBullet, bulletSpawnPos, Quaternion.identity).gameObject;
            if (isLightProjectile) {
                AudioManager.instance.PlayFromGameObject("mirage_light", transform.gameObject);
                // AntiLight2D is turned on only for dark bullets.
                bullet.GetComponent<AntiLight2D>().enabled = false;
            } else {
                bullet.GetComponent<AntiLight2D>().enabled = true;
                AudioManager.instance.PlayFromGameObject("mirage_dark", transform.gameObject);
            }

            Destroy(bullet, bulletDespawnTimer);
            bullet.GetComponent<Projectile>().
                InitialiseProjectile(bulletSpeed, shootingDirection, bulletDamage, isHostile, isLightProjectile);
        }

        /// <summary>
        /// Fire Random Projectiles towards random points.
        /// They share the light/dark value with the projectiles of the prefab
        /// </summary>
        public void FireRandomProjectiles()
        {
            var bulletSpawnPos = (Vector2)bulletSpawn.transform.position;
            // normalized on a point near zero can give a zero direction; this is left to the
            // Projectile to handle.
            var shootingDirection = Random.insideUnitCircle.normalized;
            const bool isHostile = true;
            var isLightProjectile =
                pfspamBullet.GetComponent<Projectile>().IsLightProjectile; //isLightProjectile is just shared

            if (spamShootCooldown.currentCooldown != 0)
            {
                return;
            }
            CooldownManager.instance.startCooldown(spamShootCooldown);
            var bullet = Instantiate(pfspamBullet, bulletSpawnPos, Quaternion.identity).gameObject;
            Destroy(bullet, spambulletDespawnTimer);
            bullet.GetComponent<Projectile>().
                InitialiseProjectile(spambulletSpeed, shootingDirection, spambulletDamage, isHostile,
                    isLightProjectile);
        }

        /// <summary>
        /// Takes a transform value (this is a gameobject mainly, like: inner orbit) and assigns Child Numbers to all of 
        /// the child objects that have the MirageMirror script. This numbers are checked when the boss is attacking with 
        /// mirages, to check the mirage sequence.
        /// </summary>
        /// <param name="Orbit"></param> The Object or transforms to use to take the childs of
        public void IDMirrors(Transform Orbit)
        {
            // IDs start at 1 and count separately for each orbit. The inner and outer orbits
            // therefore both contain a mirror with ID 1.
            var currentID = 1; //yes it starts with 1, because thats easier than checking for this exception in the id-check

            foreach (Transform item in Orbit) {
                if (item.TryGetComponent(out MirageMirror mirage)) {
                    mirage.ID = currentID;
                    currentID++;
                }
            }
        }

        /// <summary>
        /// Take a Gameobject with waypoint Childobjects and fills the WaypointList
        /// </summary>
        /// <param name="Waypoints"></param> The Gameobject you want to use for the waypoints
        public void InitWaypoints(Transform Waypoints)
        {
            WaypointList = new List<Transform>();
            foreach (Transform item in Waypoints) {
                // Every child has a Transform, so every direct child is added. The order of the
                // list follows the hierarchy order.
                if (item.TryGetComponent(out Transform waypoint)) {
                    WaypointList.Add(waypoint);
                }
            }
        }

        /// <summary>
        /// Let's you aim for a orbit and loop through the childs to call the:
        /// <see cref="MirageMirror.Die()"/> -Method
        /// </summary>
        /// <param name="Orbit"></param> The Orbit (or transforms) you want to use
        public void ShatterMirrors(Transform Orbit)
        {
            foreach (Transform item in Orbit) {
                if (item.TryGetComponent(out MirageMirror mirage)) {
                    // The state is set before Die so the mirror already counts as shattering when
                    // Die runs.
                    mirage.state = MirageMirror.State.Shattering;
                    AudioManager.instance.PlayFromGameObject("mirage_breakmirror", transform.gameObject, 0.25f);
                    mirage.Die();
                }
            }
        }

        #endregion

        #region Phase2

        /// <summary>
        /// Coroutine that lets the boss repeatedly move towards a given transform position. It is using the chosen waypoints
        /// as an intermediant. Since in the BossPhase 2  the two orbits are destroyed the boss will move up and down (or right and left)
        /// and never stop attacking the poor player
        /// </summary>
        /// <param name="target"></param> The location that you want the boss to move to
        private IEnumerator MoveToTargetCoroutine(Transform target)
        {
            var current = transform;
            var smoothing = moveSpeed;

            // Lerp uses a fraction of the remaining distance, so the movement eases in. The 0.5
            // stop distance is what lets the loop end; with a moveSpeed of 0 it never ends.
            while (Vector3.Distance(current.position, target.position) > 0.5f)
            {
                transform.position = Vector3.Lerp(current.position, target.position, smoothing * Time.deltaTime);
                // Trail bullets fire while moving, gated by their own cooldown.
                if (trailShootCooldown.currentCooldown == 0) {
                    ShootTrail();
                }

                yield return null;
            }

            bossState = BossState.AtTarget;
            yield return null;
        }

        /// <summary>
        /// Coroutine that lets the boss repreatedly launch Sequence Attacks, as long as the BossPhase2 is initated, 
        /// isn't staggered and has less than 3 staggers 
        /// </summary>
        private IEnumerator AttackSequenceCoroutine()
        {
            // staggerCount must be below 3 here, or the index goes out of range. The staggered
            // state sends the boss to the bullet hell once it reaches 3.
            var seq = seqArr[staggerCount];
            var whileCond = true;
            var i = 0;
            var timePassed = 0f;
            // Clears the player's parry record so ParryHit compares only the hits made during this
            // sequence.
            Array.Clear(hitSequence, 0, hitSequence.Length);
            Array.Resize(ref hitSequence, 0);
            
            while (timePassed < sequenceDelay) {
                timePassed += Time.deltaTime;
                yield return null;
            }

            var spawnPointOfBullet = (Vector2)bulletSpawn.transform.position;
            // The aim is fixed once, after the delay. Every bullet in the sequence flies along the
            // same line even if the player moves.
            var shootingDirection = playerAccess.GetPosition() - spawnPointOfBullet;

            while (whileCond && i < seq.Length) {
                if (sequenceShootCooldown.currentCooldown != 0) {
                    yield return null;
                } else if (seq[i] == 2) {
                    CooldownManager.instance.resetCooldown(sequenceShootCooldown);
                    i++;
                    yield return null;
                } else {
                    CooldownManager.instance.resetCooldown(sequenceShootCooldown);
                    var bullet = Instantiate(pfBullet, spawnPointOfBullet, Quaternion.identity).gameObject;
                    var isLightProjectile = seq[i] == 1;
                    bullet.GetComponent<AntiLight2D>().enabled = !isLightProjectile;

                    if (isLightProjectile) {
                        AudioManager.instance.PlayFromGameObject("mirage_light", transform.gameObject);
                    } else {
                        AudioManager.instance.PlayFromGameObject("mirage_dark", transform.gameObject);
                    }

                    bullet.GetComponent<Projectile>().InitialiseProjectile(
                        sequencebulletSpeed,
                        shootingDirection,
                        sequencebulletDamage,
                        true,
                        isLightProjectile);
                    
                    Destroy(bullet, sequencebulletDespawnTimer);
                    
                    i++;
                }
            }
            
            // Runs only if the sequence was not ended by a stagger, because StopAllCoroutines in
            // ParryHit halts this coroutine.
            yield return new WaitForSeconds(standStillTime);
            
            bossState = BossState.Idle;
            yield return null;
        }

        /// <summary>
        /// Coroutine that lets the Boss move towards the centre and then spin in a circle around it. While moving and spinning
        /// he casts projectiles around, as long as the health hasn't reached a certain limit. Also the patterns, object posiions
        /// and all that stuff is not optimized at all, if you really want to have a good pattern, it may need 369 more hours of 
        /// work and also all the enemies need to be way more dynamic. Basicly not worth it.
        /// </summary>
        private IEnumerator BulletHellCoroutine()
        {
            var current = transform;

            // The last waypoint in hierarchy order is used as the bullet hell position.
            var target = WaypointList[WaypointList.Count - 1]; //Hier letztes Waypointded
            var smoothing = moveSpeed;

            while (Vector3.Distance(current.position, target.position) > 0.5f)
            {
                transform.position = Vector3.Lerp(current.position, target.position, smoothing * Time.deltaTime);
                if (trailShootCooldown.currentCooldown == 0)
                {
                    ShootTrail();
                }

                yield return null;
            }

            var patterDirection = new Vector3(1, 0, 0);
            var spawnPointOfBullet = transform.position;
            var whileCond = true;

            var timePassed = 0f;
            // hitSequence is reused as the bullet hell hit counter. Each parry adds one entry, so
            // the loop ends after BulletHellLifes + 1 hits.
            Array.Clear(hitSequence, 0, hitSequence.Length);
            Array.Resize(ref hitSequence, 0);
            while (whileCond && hitSequence.Length <= BulletHellLifes) {
                timePassed += Time.deltaTime;
                //überprüf cooldown
                if (hellShootCooldown.currentCooldown != 0) {
                    yield return null;
                } else {
                    // The spin reverses every turnThreshold seconds. With a threshold of 2, it
                    // goes one way during 0–2 s, the other during 2–4 s, and so on.
                    var direction = timePassed % (turnThreshold * 2) >= turnThreshold ? -1 : 1;
                    patterDirection = Quaternion.Euler(0, 0, direction * hellspinSpeed) * patterDirection;

                    const bool isHostile = true;
                    const bool isLightProjectile = false;

                    for (var i = 1; i <= hellRayCount; i++) {
                        var shootingDirection = Quaternion.Euler(0, 0, 360f / hellRayCount * i) * patterDirection;
                        

                        CooldownManager.instance.resetCooldown(hellShootCooldown);
                        var bullet = Instantiate(pfhellBullet, spawnPointOfBullet, Quaternion.identity).gameObject;

                        bullet.GetComponent<Projectile>().InitialiseProjectile(
                            hellbulletSpeed,
                            shootingDirection,
                            hellbulletDamage,
                            isHostile,
                            isLightProjectile);

                        Destroy(bullet, hellbulletDespawnTimer);
                        
                    }

                    // Straight and random shots join in once parryBulletDelay has passed, which
                    // gives the player bullets to parry.
                    if (timePassed >= parryBulletDelay) {
                        FireProjectiles();
                        FireRandomProjectiles();
                    }

                    yield return null;
                }
            }

            bossState = BossState.DoTheDying;
            yield return null;
        }


        /// <summary>
        /// spawns Random projectiles as long as the current boss state is InSequence and destroys them within 
        /// the bullet's object DestroyTimer.
        /// </summary>
        private IEnumerator SequenceNoiseCoroutine()
        {
            var whileCond = true;
            const bool isHostile = true;
            var isLightProjectile = pfspamBullet.GetComponent<Projectile>().IsLightProjectile;
            
            // Stops on its own as soon as the state leaves InSequence.
            while (whileCond && bossState == BossState.InSequence)
            {
                if (spamShootCooldown.currentCooldown != 0)
                {
                    yield return null;
                    continue;
                }
                CooldownManager.instance.resetCooldown(spamShootCooldown);
                var shootingDirection = Random.insideUnitCircle.normalized;
                var bulletSpawnPos = (Vector2)bulletSpawn.transform.position;
                var bullet = Instantiate(pfspamBullet, bulletSpawnPos, Quaternion.identity).gameObject;
                Destroy(bullet, spambulletDespawnTimer);
                bullet.GetComponent<Projectile>().InitialiseProjectile(spambulletSpeed, shootingDirection,
                    spambulletDamage, isHostile, isLightProjectile);

                yield return null;
            }
        }

        public void ShootTrail()
        {
            //get the direction Vector of the Movement
            var directionVector = nextPosition - recentPosition;
            //2 Quantity because the game needs it
            var spiralQuantity = 2; //Amount of Spiral
            var trailQuantity = 4; //Particles per wave
            var angle = 150f;

            var bulletSpawnPos = (Vector2)transform.position;
            const bool isHostile = true;
            const bool isLightProjectile = false; //doesn't really do anything, I just had to share it for the constructor
            // The spiral count only sets how many bullets are fired at the player, all from the
            // same spot.
            for (var i = 1; i <= spiralQuantity; i++) {
                var shootingDirection = playerAccess.GetPosition() - bulletSpawnPos;
                CooldownManager.instance.resetCooldown(trailShootCooldown);
                var bullet = Instantiate(pftrailBullet, bulletSpawnPos, Quaternion.identity).gameObject;
                bullet.GetComponent<Projectile>().InitialiseProjectile(trailbulletSpeed, shootingDirection,
                    trailbulletDamage, isHostile, isLightProjectile);
                AudioManager.instance.PlayFromGameObject("mirrage_redorb", transform.gameObject);
                Destroy(bullet, trailbulletDespawnTimer);
            }

            //Wie den Wellen entlang schießen, sobald sie restlichen Bullets gesetellt werden
            for (var i = 1; i <= trailQuantity; i++) {
                // Spreads the wave bullets over an arc of angle degrees opposite to the direction
                // of travel. With 150° and 4 bullets, the offsets are -37.5°, 0°, 37.5° and 75°.
                var shootingDirection = Quaternion.Euler(0, 0, angle / trailQuantity * i - angle / 2) * directionVector *
                                        -1;
                CooldownManager.instance.resetCooldown(spamShootCooldown);
                var bullet = Instantiate(pfspamBullet, bulletSpawnPos, Quaternion.identity).gameObject;
                bullet.GetComponent<Projectile>().InitialiseProjectile(spambulletSpeed, shootingDirection,
                    trailbulletDamage, isHostile, isLightProjectile);
                Destroy(bullet, spambulletDespawnTimer);
            }
        }

        #endregion

        /// <summary>
        /// Records each parried projectile, as 1 for light and 0 for dark, and compares the record
        /// so far with the current check sequence.
        /// </summary>
        public void ParryHit(GameObject ProjectileObject)
        {
            // The TryGetComponent result is not checked. The object passed in must carry a
            // Projectile.
            ProjectileObject.TryGetComponent<Projectile>(out var projectile);
            Array.Resize(ref hitSequence, hitSequence.Length + 1);
            hitSequence[hitSequence.Length - 1] = projectile.IsLightProjectile ? 1 : 0;

            if (staggerCount < maxStaggerCount) {
                //Check Sequence 1..3 (Its gonna be buggy with longer Sequences (longer than 6) so don't miss up there)
                var seq = checkSeqArr[staggerCount];
                // The match must be exact, so only the full sequence counts. Extra or wrong hits
                // keep the array from matching until the next sequence clears it.
                if (hitSequence.SequenceEqual(seq)) {
                    staggerCount++;
                    bossState = BossState.Staggered;
                    // Each stagger deals a twelfth of max health (a third, divided by 4). Three
                    // staggers deal a quarter in total.
                    base.DamageTarget(maxHealth / (float)maxStaggerCount / 4, projectile.IsLightProjectile);
                    healthbar.SetHealth(currentHealth);
                    CinemachineShake.Instance.ShakePlayerCam(2f, 2f, 0.5f);
                    // This also stops the move, noise and sequence coroutines, so the Staggered
                    // state is left to FixedUpdate.
                    StopAllCoroutines();
                }
            }

            if (bossState == BossState.InBulletHell) {
                // Each bullet hell parry deals maxHealth / BulletHellLifes / 4. This is on top of
                // the check above, so it applies even if no sequence matched.
                base.DamageTarget(maxHealth / (float)BulletHellLifes / 4, projectile.IsLightProjectile);
                healthbar.SetHealth(currentHealth);
                CinemachineShake.Instance.ShakePlayerCam(1f, 1f, 0.5f);
            }
        }
    }
}
