/*
 * Tests the Mirage boss fight on a scene put together in Build: the shared managers and hero,
 * sound objects, a music player, a chromatic aberration override on the global volume, and a boss
 * assembled by hand with a body part, two orbit rings holding four mirrors, a bullet spawn, two
 * waypoints, a hidden rune and four bullet prefabs. Every bullet prefab carries Shot, so each
 * spawned copy is recorded and tests can pick bullets by prefab name. Tests either run phase one
 * from the start or jump into phase two with StartPhaseTwo, then step the loop and check orbits,
 * bullets, health, sounds, camera shake and the boss state machine. Parries are simulated by
 * creating a parried shot and passing it straight to ParryHit.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Enemies.Mirage;
using Example;
using PlayerCharacter;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MirageTests : EngineTest
    {
        /// <summary>Keeps every bullet the fight fires, in firing order.</summary>
        public class Shot : MonoBehaviour
        {
            /// <summary>
            /// Static, so it outlives scenes; Build and StartPhaseTwo clear it so each test or
            /// phase starts with an empty record.
            /// </summary>
            public static readonly List<Projectile> All = new List<Projectile>();

            private void Awake() => All.Add(GetComponent<Projectile>());
        }

        private MirageAI _ai;
        private GameObject _hero;
        private ChromaticAberration _aberration;
        private MirageMirror[] _mirrors;

        /// <summary>
        /// Unity names an instantiated copy after its prefab with "(Clone)" added, which is what
        /// this filter matches.
        /// </summary>
        private List<Projectile> Shots(string name) => Shot.All.Where(p => p.name == name + "(Clone)").ToList();

        private void Build(float activate = 0f, float heroX = 0f, float heroY = -4f)
        {
            Shot.All.Clear();
            EngineHost.LoadScene(() =>
            {
                SceneBuilder.BuildManagers();
                _hero = SceneBuilder.BuildHero(new Vector2(heroX, heroY));
                SceneBuilder.AddSounds("mirage_light", "mirage_dark", "mirage_breakmirror", "mirage_death", "mirrage_redorb", "room", "victory");
                MusicPlayer music = new GameObject("Music").AddComponent<MusicPlayer>();
                music.roomThemeName = "room";
                music.victoryThemeName = "victory";
                Volume volume = Object.FindObjectOfType<Volume>();
                _aberration = volume.profile.Add<ChromaticAberration>();

                // The boss stands at (0, 3); its Body child carries the collider and a MiragePart
                // that passes hits to the AI, as the damage checks through the part show.
                GameObject boss = new GameObject("Mirage") { tag = "Enemy" };
                boss.transform.position = new Vector3(0f, 3f, 0f);
                MirageAI ai = _ai = boss.AddComponent<MirageAI>();
                GameObject bar = new GameObject("MirageBar");
                ai.healthbar = bar.AddComponent<Healthbar>();
                ai.healthbar.slider = bar.AddComponent<Slider>();
                ai.body = Child("Body", boss.transform);
                ai.body.gameObject.tag = "Enemy";
                ai.body.gameObject.layer = SceneBuilder.EnemyLayer;
                ai.body.gameObject.AddComponent<CircleCollider2D>().radius = 1f;
                ai.body.gameObject.AddComponent<MiragePart>().MirageAI = ai;
                ai.innerOrbit = Child("Inner", boss.transform);
                ai.outerOrbit = Child("Outer", boss.transform);
                // Mirrors at local x = 2 + i: the first two on the inner ring at 2 and 3, the last
                // two on the outer ring at 4 and 5.
                for (int i = 0; i < 4; i++)
                {
                    Child("Mirror", i < 2 ? ai.innerOrbit : ai.outerOrbit, 2f + i).gameObject.AddComponent<MirageMirror>();
                }
                // The spawn point sits one unit below the boss centre.
                ai.bulletSpawn = Child("Spawn", boss.transform, 0f, -1f);
                ai.Waypoints = new GameObject("Waypoints").transform;
                // Waypoint A is at the boss's starting point and B is 4 units to its right.
                Child("A", ai.Waypoints, 0f, 3f);
                Child("B", ai.Waypoints, 4f, 3f);
                ai.rune = new GameObject("Rune").transform;
                ai.rune.gameObject.SetActive(false);
                ai.animator = boss.AddComponent<Animator>();
                ai.GlobalVolume = volume;
                ai.playerAccess = _hero.GetComponent<PlayerAccess>();
                ai.pfBullet = Bullet("Straight", true);
                ai.pfspamBullet = Bullet("Spam");
                ai.pfhellBullet = Bullet("Hell");
                ai.pftrailBullet = Bullet("Trail");

                // 120 health puts the half-health threshold at 60, and the short cooldowns let the
                // fight play out in fractions of a second.
                ai.maxHealth = 120f;
                ai.OnLoadActivateCooldown = activate;
                ai.innerAngularVelocity = 2f;
                ai.outerAngularVelocity = -3f;
                ai.moveSpeed = 10f;
                ai.standStillTime = 0.3f;
                ai.bulletCooldown = 0.1f;
                ai.spambulletCooldown = 0.15f;
                ai.trailbulletCooldown = 0.1f;
                ai.sequencebulletCooldown = 0.1f;
                ai.sequenceDelay = 0.1f;
                ai.hellbulletCooldown = 0.06f;
                // The chained assignments give all five bullet kinds speed 3, damage 1 and a 2 s
                // despawn timer.
                ai.bulletSpeed = ai.spambulletSpeed = ai.trailbulletSpeed = ai.sequencebulletSpeed = ai.hellbulletSpeed = 3f;
                ai.bulletDamage = ai.spambulletDamage = ai.trailbulletDamage = ai.sequencebulletDamage = ai.hellbulletDamage = 1f;
                ai.bulletDespawnTimer = ai.spambulletDespawnTimer = ai.trailbulletDespawnTimer = ai.sequencebulletDespawnTimer = ai.hellbulletDespawnTimer = 2f;
                ai.hellspinSpeed = 10f;
                ai.hellRayCount = 6;
                ai.turnThreshold = 0.2f;
                ai.parryBulletDelay = 0.3f;
                ai.BulletHellLifes = 3;
                // The hit record starts empty; the seq and checkSeq arrays are the patterns the
                // parry tests play against.
                ai.hitSequence = new int[0];
                ai.seq1 = new[] { 1, 0 };
                ai.seq2 = new[] { 0, 2, 1 };
                ai.seq3 = new[] { 1, 1 };
                ai.checkSeq1 = new[] { 1, 0 };
                ai.checkSeq2 = new[] { 0, 1 };
                ai.checkSeq3 = new[] { 1, 1 };
            });
            // Read after the load, once the mirrors exist; inner-ring mirrors come first.
            _mirrors = _ai.GetComponentsInChildren<MirageMirror>();
        }

        private static Transform Child(string name, Transform parent, float x = 0f, float y = 0f)
        {
            Transform child = new GameObject(name).transform;
            // With worldPositionStays false, the localPosition set next is relative to the parent.
            child.SetParent(parent, false);
            child.localPosition = new Vector3(x, y, 0f);
            return child;
        }

        /// <summary>
        /// Only the Straight bullet is built with Light2D and AntiLight2D; the phase one test
        /// expects AntiLight2D enabled on the dark shots only.
        /// </summary>
        private static Transform Bullet(string name, bool light = false)
        {
            GameObject shot = EngineHost.NewPrefab(name);
            shot.tag = "Projectile";
            shot.layer = SceneBuilder.EnemyLayer;
            shot.AddComponent<Rigidbody2D>();
            CircleCollider2D collider = shot.AddComponent<CircleCollider2D>();
            collider.isTrigger = true;
            collider.radius = 0.15f;
            shot.AddComponent<Projectile>();
            shot.AddComponent<Shot>();
            if (light)
            {
                shot.AddComponent<Light2D>();
                shot.AddComponent<AntiLight2D>();
            }
            return shot.transform;
        }

        /// <summary>
        /// Copies the Straight prefab, so Shot records it too, and sets wasParried explicitly as
        /// well as passing it to InitialiseProjectile.
        /// </summary>
        private GameObject Shoot(bool light, Vector3 at, Vector3 direction, bool parried = true)
        {
            Projectile shot = Object.Instantiate(_ai.pfBullet, at, Quaternion.identity).GetComponent<Projectile>();
            shot.InitialiseProjectile(3f, direction, 5f, parried, light);
            shot.wasParried = parried;
            return shot.gameObject;
        }

        /// <summary>
        /// The shot starts far away at (9, 9) heading up, so it reaches the boss only through the
        /// direct ParryHit call.
        /// </summary>
        private void Parry(bool light) => _ai.ParryHit(Shoot(light, new Vector3(9f, 9f), Vector3.up));

        private GameObject Sound(string name) => AudioSimpleAccess.SoundAlreadyExists(_ai.gameObject, name);

        private float Shake => Object.FindObjectOfType<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain;

        /// <summary>
        /// One step lets the boss start up before the phase and state are forced, and the bullets
        /// fired in that step are dropped.
        /// </summary>
        private void StartPhaseTwo(MirageAI.BossState state)
        {
            EngineHost.Step(0.02f);
            _ai.phase = MirageAI.Bossphase.PhaseTwo;
            _ai.bossState = state;
            Shot.All.Clear();
        }

        [Fact]
        public void PhaseOneWaitsForActivationThenTurnsOrbitsAndFires()
        {
            // With a 0.1 s activation delay the first 0.1 s leaves the orbits unturned and fires
            // nothing.
            Build(0.1f);
            EngineHost.Run(0.1f);
            Assert.Equal(0f, _ai.innerOrbit.eulerAngles.z);
            Assert.Empty(Shot.All);
            // Mirrors are expected to carry IDs 1 and 2 on each ring.
            Assert.Equal(new[] { 1, 2, 1, 2 }, _mirrors.Select(m => m.ID));

            EngineHost.Run(0.06f);
            // 0.06 s later the rings stand at 6 and 351 (that is -9) degrees, matching the 2 to -3
            // ratio of their angular velocities.
            Assert.Equal(6f, _ai.innerOrbit.eulerAngles.z, 3);
            Assert.Equal(351f, _ai.outerOrbit.eulerAngles.z, 3);
            Projectile spam = Assert.Single(Shots("Spam"));
            Assert.Equal(1f, spam.Direction.magnitude, 3);
            var colours = new HashSet<bool>();
            for (int i = 0; i < 3; i++)
            {
                // Each straight shot flies straight down at speed 3 and plays the light or dark
                // sound for its colour; three are checked 0.1 s apart, giving four in all and both
                // colours.
                Projectile shot = Shots("Straight").Last();
                AssertNear(new Vector3(0f, -3f), shot.GetComponent<Rigidbody2D>().velocity);
                Assert.Equal(!shot.IsLightProjectile, shot.GetComponent<AntiLight2D>().enabled);
                string sound = _ai.transform.GetChild(_ai.transform.childCount - 1).name;
                Assert.Equal("AudioManager_PfO_mirage_" + (shot.IsLightProjectile ? "light" : "dark"), sound);
                colours.Add(shot.IsLightProjectile);
                EngineHost.Run(0.1f);
            }
            Assert.Equal(4, Shots("Straight").Count);
            Assert.Equal(2, colours.Count);
        }

        [Fact]
        public void PhaseOneHitsDamageThroughPartsAndHalfHealthShattersTheMirrors()
        {
            // The hero is placed at (2.5, 3), within swing reach of the body at (0, 3), whose
            // collider radius is 1.
            Build(0f, 2.5f, 3f);
            EngineHost.Step(0.02f);
            Mouse.current.position.WriteValue(Camera.main.WorldToScreenPoint(_ai.body.position));
            PlayerInput input = _hero.GetComponent<PlayerInput>();
            input.SendAction("FireMelee");
            EngineHost.Step(0.02f);
            input.SendAction("FireMelee");
            // The swing takes 15, from 120 to 105.
            Assert.Equal(105f, _ai.currentHealth);
            // An unparried light shot moving left into the body takes 5 more, leaving 100.
            Shoot(true, new Vector3(1.3f, 3f), new Vector3(-1f, 0f), false);
            EngineHost.Run(0.08f);
            Assert.Equal(100f, _ai.currentHealth);
            // Aberration intensity follows the missing share of health: 1 - 100/120, about 0.1667.
            Assert.Equal(1f - 100f / 120f, _aberration.intensity.value, 4);

            _ai.body.GetComponent<MiragePart>().DamageTarget(90f, true);
            // 90 damage leaves 60, exactly half, and puts the boss in Transition at once.
            Assert.Equal(60f, _ai.currentHealth);
            Assert.Equal(60f, _ai.healthbar.slider.value);
            Assert.Equal(MirageAI.Bossphase.Transition, _ai.phase);
            EngineHost.Step(0.02f);
            // One step later every mirror is expected both in its Shattering state and destroyed,
            // which Unity's null comparison reports as null.
            Assert.All(_mirrors, m => Assert.True(m.state == MirageMirror.State.Shattering && m == null));
            Assert.NotNull(Sound("mirage_breakmirror"));
            Assert.Equal(0f, _aberration.intensity.value);
            Assert.Equal(MirageAI.Bossphase.PhaseTwo, _ai.phase);
            // In phase two a hit through the body part no longer lowers health.
            _ai.body.GetComponent<MiragePart>().DamageTarget(30f, true);
            Assert.Equal(60f, _ai.currentHealth);
        }

        [Fact]
        public void HalfHealthBeforeActivationStillShattersIntoPhaseTwo()
        {
            // Dropped to half health during a 1 s activation delay, the boss is still expected to
            // reach phase two once it wakes.
            Build(1f);
            EngineHost.Step(0.02f);
            _ai.body.GetComponent<MiragePart>().DamageTarget(60f, true);
            EngineHost.Run(1.1f);
            Assert.Equal(MirageAI.Bossphase.PhaseTwo, _ai.phase);
        }

        [Fact]
        public void PhaseTwoMovesToAnotherWaypointFiringTrailsThenFiresTheSequence()
        {
            Build();
            StartPhaseTwo(MirageAI.BossState.Idle);
            _ai.staggerCount = 1;
            Vector2 hero = _hero.transform.position;
            // Moving at 10, the boss reaches waypoint B, 4 units away, within 0.2 s, having fired
            // four trail bullets aimed at where the hero stood and played the red orb sound.
            EngineHost.Run(0.2f);
            Assert.Equal(MirageAI.BossState.AtTarget, _ai.bossState);
            Assert.True(Vector3.Distance(_ai.Waypoints.GetChild(1).position, _ai.transform.position) <= 0.5f);
            List<Projectile> trail = Shots("Trail");
            Assert.Equal(4, trail.Count);
            Assert.All(trail, p => AssertNear(p.Direction, (hero - (Vector2)p.transform.position).normalized));
            Assert.NotNull(Sound("mirrage_redorb"));

            Shot.All.Clear();
            // After 0.28 s one straight shot of the sequence is out, and 0.12 s later there are
            // two: dark then light, both aimed at the hero from the spawn point, with spam bullets
            // alongside.
            EngineHost.Run(0.28f);
            Assert.Single(Shots("Straight"));
            EngineHost.Run(0.12f);
            List<Projectile> sequence = Shots("Straight");
            Assert.Equal(new[] { false, true }, sequence.Select(p => p.IsLightProjectile));
            Assert.Equal(new[] { true, false }, sequence.Select(p => p.GetComponent<AntiLight2D>().enabled));
            Vector2 aim = (hero - (Vector2)_ai.bulletSpawn.position).normalized;
            Assert.All(sequence, p => AssertNear(aim, p.Direction));
            Assert.NotEmpty(Shots("Spam"));
            Assert.Equal(MirageAI.BossState.InSequence, _ai.bossState);
            // The sequence state is expected to give way to Moving within 0.3 s.
            EngineHost.Run(0.3f);
            Assert.Equal(MirageAI.BossState.Moving, _ai.bossState);
        }

        [Fact]
        public void ParriedHitsAreRecordedAndTheMatchingSequenceStaggers()
        {
            Build();
            StartPhaseTwo(MirageAI.BossState.AtTarget);
            // A longer sequence delay keeps the boss from firing while the parries below are made.
            _ai.sequenceDelay = 0.3f;
            EngineHost.Step(0.02f);
            // A parried light shot hitting the body is recorded as 1 and does no damage.
            Shoot(true, new Vector3(1.3f, 3f), new Vector3(-1f, 0f));
            EngineHost.Run(0.06f);
            Assert.Equal(new[] { 1 }, _ai.hitSequence);
            Assert.Equal(120f, _ai.currentHealth);
            // With checkSeq1 set to {1, 0} in Build, this dark parry after the recorded light hit
            // is expected to stagger: 10 damage, camera shake 2, then Idle on the next step.
            Parry(false);
            Assert.Equal(1, _ai.staggerCount);
            Assert.Equal(110f, _ai.currentHealth);
            Assert.Equal(110f, _ai.healthbar.slider.value);
            Assert.Equal(2f, Shake);
            Assert.Equal(MirageAI.BossState.Staggered, _ai.bossState);
            EngineHost.Step(0.02f);
            Assert.Equal(MirageAI.BossState.Idle, _ai.bossState);

            // 0.46 s later a new sequence of two shots has been fired and the hit record has been
            // cleared.
            EngineHost.Run(0.46f);
            Assert.Equal(MirageAI.BossState.InSequence, _ai.bossState);
            Assert.Equal(2, Shots("Straight").Count);
            Assert.Empty(_ai.hitSequence);
            foreach (bool light in new[] { true, false, true })
            {
                // Light, dark, light matches no check sequence, so the stagger count stays at 1.
                Parry(light);
            }
            Assert.Equal(1, _ai.staggerCount);

            _ai.staggerCount = 2;
            _ai.hitSequence = new[] { 1 };
            // A light parry after a recorded light hit matches checkSeq3 {1, 1}; the third stagger
            // leads into the bullet hell.
            Parry(true);
            Assert.Equal(3, _ai.staggerCount);
            EngineHost.Run(0.04f);
            Assert.Equal(MirageAI.BossState.InBulletHell, _ai.bossState);
        }

        [Fact]
        public void BulletHellFiresTurningRingsAndEndsInDeathAfterItsParries()
        {
            Build();
            StartPhaseTwo(MirageAI.BossState.StartBulletHell);
            _ai.staggerCount = 3;
            Vector3 end = _ai.Waypoints.GetChild(1).position;
            // The first 0.18 s move the boss to waypoint B firing trails, with no hell bullets
            // yet.
            EngineHost.Run(0.18f);
            Assert.Empty(Shots("Hell"));
            Assert.NotEmpty(Shots("Trail"));
            Assert.True(Vector3.Distance(end, _ai.transform.position) <= 0.5f);
            end = _ai.transform.position;
            // Straight shots are still absent at 0.44 s and appear by 0.56 s, together with spam
            // and hell bullets.
            EngineHost.Run(0.26f);
            Assert.Empty(Shots("Straight"));
            EngineHost.Run(0.12f);
            Assert.NotEmpty(Shots("Straight"));
            Assert.NotEmpty(Shots("Spam"));
            List<float> angles = Shots("Hell").Select(p => (float)System.Math.Round(tools.getAngleFromVectorFloat(p.Direction))).ToList();
            // 42 rays are seven rings of six, since hellRayCount is 6.
            Assert.Equal(42, angles.Count);
            for (int i = 0; i < angles.Count; i++)
            {
                // i - i % 6 is the index of the ring's first ray, and rays are 60 degrees apart:
                // for i = 8 the ring starts at index 6 with 80, so ray 8 is 80 + 120 = 200.
                Assert.Equal((angles[i - i % 6] + 60f * (i % 6)) % 360f, angles[i]);
            }
            // The rings' first rays step 10 degrees up to 100 and then back down to 70.
            Assert.Equal(new[] { 70f, 80f, 90f, 100f, 90f, 80f, 70f }, angles.Where((a, i) => i % 6 == 0));

            for (int i = 0; i < 4; i++)
            {
                EngineHost.Run(0.04f);
                Assert.Equal(MirageAI.BossState.InBulletHell, _ai.bossState);
                Parry(false);
                // Each dark parry does 10 damage: 110, 100, 90, 80.
                Assert.Equal(110f - 10f * i, _ai.currentHealth);
            }
            Healthbar bar = _ai.healthbar;
            GameObject rune = _ai.rune.gameObject;
            Assert.Equal(80f, bar.slider.value);
            Assert.Equal(1f, Shake);
            // Within 0.06 s the boss and its health bar are destroyed, the shake frequency is 3,
            // the music is flagged as defeated, and the death sound and the shown rune sit at the
            // boss's last position.
            EngineHost.Run(0.06f);
            Assert.True(_ai == null && bar == null);
            Assert.Equal(3f, Object.FindObjectOfType<CinemachineBasicMultiChannelPerlin>().m_FrequencyGain);
            Assert.True(Object.FindObjectOfType<MusicPlayer>().bossDefeated);
            AssertNear(end, GameObject.Find("AudioManager_PfL_mirage_death").transform.position);
            Assert.True(rune.activeSelf);
            AssertNear(end, rune.transform.position);
        }

        [Fact]
        public void BulletHellParryAtZeroHealthKillsAtOnce()
        {
            Build();
            StartPhaseTwo(MirageAI.BossState.StartBulletHell);
            _ai.staggerCount = 3;
            EngineHost.Step(0.02f);
            // At 5 health a 10-point parry kills at once: rune and music flag change during the
            // call, and the boss object is gone after the next step.
            _ai.currentHealth = 5f;
            Parry(false);
            Assert.True(_ai.rune.gameObject.activeSelf);
            Assert.True(Object.FindObjectOfType<MusicPlayer>().bossDefeated);
            EngineHost.Step(0.02f);
            Assert.True(_ai == null);
        }
    }
}
