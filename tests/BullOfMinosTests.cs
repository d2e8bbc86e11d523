/*
 * Exercises the two-phase Bull of Minos fight. The bull spins, throws axes and fires laser
 * volleys, four small towers cast cones that hurt a dark hero and heal the bull, and a main tower
 * attacks after the bull dies. Scene wires every field of the AI, bull, attacks, towers, manager
 * and main tower by hand, with short timings so whole phases fit into a few simulated seconds.
 * Build loads that scene and steps one 0.02 s frame, after which tests step or run time and check
 * states, health, velocities and spawned objects. Within asserts when an event happens, and All
 * counts live instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Enemies.BullOfMinos;
using Example;
using PlayerCharacter;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class BullOfMinosTests : EngineTest
    {
        private BullOfMinosAI _ai;
        private BullOfMinosEnemy _bull;
        private BullOfMinosEnemyAttacks _attacks;
        /// <summary>
        /// One slot per small tower, in the order Scene builds them (0 to 3); tests index it
        /// directly.
        /// </summary>
        private readonly SmallTowers[] _towers = new SmallTowers[4];
        private SmallTowerManager _manager;
        private MainTower _main;
        private PlayerAccess _hero;

        private void Build()
        {
            EngineHost.LoadScene(Scene);
            // This extra frame counts toward the fight clock. The first test relies on it: 0.02
            // here, plus 1.98, plus one step gives the switch to Idle at 2 s.
            Step();
        }

        /// <summary>Hero (0,-5), bull (0,5), main tower (0,10), small towers (±6,±6) with cones over the origin.</summary>
        private void Scene()
        {
            SceneBuilder.BuildManagers();
            _hero = SceneBuilder.BuildHero(new Vector2(0f, -5f)).GetComponent<PlayerAccess>();
            // Each listed name gets the mino_ prefix, which matches the names tests look for, such
            // as mino_bull_death.
            SceneBuilder.AddSounds("flying_flap axe_throw laser_projectile bull_death tower_offline tower_online towercollapse maintoweremerge maintower_attack tower_death theme victory"
                .Split(' ').Select(n => "mino_" + n).ToArray());
            var music = new GameObject("Music").AddComponent<MusicPlayer>();
            (music.roomThemeName, music.victoryThemeName) = ("mino_theme", "mino_victory");
            // This object drives the bull's states. Tests that set a state by hand stop its
            // coroutines first.
            _ai = new GameObject("BullAI").AddComponent<BullOfMinosAI>();

            var main = Enemy("MainTower", 0f, 10f);
            main.AddComponent<SpriteRenderer>();
            main.AddComponent<Light2D>();
            main.AddComponent<BoxCollider2D>();
            // The main tower sits at (0,10) with tower and pit animators and its own health bar.
            // activeTowers starts empty and is filled by the tower loop below.
            var m = _main = main.AddComponent<MainTower>();
            (m.towerAnimator, m.pitAnimator, m.healthbar) = (main.AddComponent<Animator>(), Child<Animator>("Pit", main), Bar());
            (m.rune, m.playerAccess, m.activeTowers) = (new GameObject("Rune").transform, _hero, new List<SmallTowers>());
            // The rune starts hidden; the last test expects it shown at (0, 6.5) once the main
            // tower dies.
            m.rune.gameObject.SetActive(false);
            // Prefab for one main-tower attack blob: a trigger circle plus telegraph and attack
            // particles, which BlobTelegraphsThenHurtsThenGoes checks.
            var blob = EngineHost.NewPrefab("TowerAttack");
            blob.AddComponent<CircleCollider2D>().isTrigger = true;
            var blobs = blob.AddComponent<MainTowerAttack>();
            (blobs.telegraphParticle, blobs.attackParticle) = (Child<ParticleSystem>("Telegraph", blob), Child<ParticleSystem>("Attack", blob));
            // The short timings set next (attacks every 0.5 s, kill phase 0.4 s, absorb 0.2 s,
            // blobs living 0.3 s after a 0.3 s telegraph) are what the Within waits in the tests
            // measure against.
            blob.AddComponent<SpriteRenderer>();
            (m.pfMainTowerAttack, m.maxHealth, m.damage, m.timeBetweenAttacks) = (blob.transform, 100f, 1f, 0.5f);
            (m.killPhaseOneCooldown, m.absorbPhaseOneCooldown) = (0.4f, 0.2f);
            (m.attackMinSize, m.attackMaxSize, m.attackTimeAlive, m.attackTelegraphTime) = (0.2f, 1f, 0.3f, 0.3f);
            (m.expandAttackSpeed, m.expandInwardsAttackLayers, m.expandOutwardsAttackLayers) = (0.1f, 3, 3);
            (m.randomAttackSpeed, m.randomAttackAmount, m.arenaSizeX, m.arenaSizeY) = (0.1f, 4, 4f, 3f);

            // The bull at (0,5) is ten units above the hero at (0,-5), so its first chase velocity
            // is straight down at movementSpeed 3: (0,-3).
            var bull = Enemy("Bull", 0f, 5f);
            var b = _bull = bull.AddComponent<BullOfMinosEnemy>();
            var a = _attacks = bull.AddComponent<BullOfMinosEnemyAttacks>();
            a.rb = bull.AddComponent<Rigidbody2D>();
            bull.AddComponent<PolygonCollider2D>();
            bull.AddComponent<SpriteRenderer>();
            // The bull and its attacks share one Animator.
            b.animator = a.animator = bull.AddComponent<Animator>();
            (b.healthbar, b.lightOrb, b.deathExplosion) = (Bar(), new GameObject("LightOrb"), Child<ParticleSystem>("Explosion", bull));
            (b.bossAI, b.mainTower, b.maxHealth, b.movementSpeed, b.damage) = (_ai, main.transform, 100f, 3f, 10f);
            a.axeRotationCenter = Child<Transform>("AxeCenter", bull);
            var mainAxe = Child<AxeHitTrigger>("MainAxe", a.axeRotationCenter.gameObject);
            // The held axe sits 1.5 units out from the rotation center.
            // AxesAndLasersHitHeroAndTowers places the hero there to be struck by it.
            mainAxe.transform.localPosition = new Vector3(1.5f, 0f, 0f);
            mainAxe.gameObject.AddComponent<PolygonCollider2D>().isTrigger = mainAxe.mainAxe = true;
            a.pfBullOfMinosAxe = Shot<AxeHitTrigger, PolygonCollider2D>("Axe");
            a.pfLaser = Shot<LaserProjectile, CircleCollider2D>("Laser");
            (a.playerAccess, a.rotationSpeed, a.spinMaxCooldown, a.axeWindupCooldown) = (_hero, 10f, 0.3f, 0.2f);
            (a.laserTelegraphCooldown, a.laserDamage, a.laserSpeed, a.laserAngle) = (0.6f, 5f, 8f, 30f);

            // The manager gets the bull so lit cones can heal it. Its damage of 1 matches the
            // one-point steps LitConesHurtDarkHeroAndHealBull counts.
            var s = _manager = new GameObject("SmallTowerManager").AddComponent<SmallTowerManager>();
            (s.playerAccess, s.bullOfMinos, s.damage) = (_hero, _bull, 1f);
            // One particle prefab serves as both the light and the dark hit effect.
            var hit = EngineHost.NewPrefab("TowerHit").AddComponent<ParticleSystem>().transform;
            for (int i = 0; i < 4; i++)
            {
                // i % 3 == 0 puts towers 0 and 3 at x -6, and i < 2 puts towers 0 and 1 at y -6.
                // So tower 0 is at (-6,-6), 1 at (6,-6), 2 at (6,6) and 3 at (-6,6).
                var tower = Enemy("SmallTower" + i, i % 3 == 0 ? -6f : 6f, i < 2 ? -6f : 6f);
                // side is the tower's position turned a quarter turn and scaled to 3. For tower 0,
                // side is (2.12,-2.12) and the cone's far corners sit at local (7.8,7.8) ± side.
                // The origin, at local (6,6), falls inside that triangle, since the unrotated
                // tower makes local offsets equal world ones.
                Vector2 at = tower.transform.position, side = new Vector2(-at.y, at.x).normalized * 3f;
                Child<Light2D>("Light", tower);
                Child<ParticleSystem>("Particles", tower);
                tower.AddComponent<BoxCollider2D>();
                var cone = Child<PolygonCollider2D>("Cone", tower);
                (cone.points, cone.isTrigger) = (new[] { Vector2.zero, -at * 1.3f + side, -at * 1.3f - side }, true);
                cone.gameObject.AddComponent<SmallTowerLightcone>().towerManager = s;
                var t = _towers[i] = tower.AddComponent<SmallTowers>();
                (t.animator, t.mainTower, t.playerAccess, t.maxHealth) = (tower.AddComponent<Animator>(), m, _hero, 40f);
                (t.pfTowerHitParticleEffectLight, t.pfTowerHitParticleEffectDark) = (hit, hit);
                // Every tower starts active. The hit tests expect disabling one to remove it from
                // this list and restoring it to add it back.
                m.activeTowers.Add(t);
            }
            (s.smallTowerOne, s.smallTowerTwo, s.smallTowerThree, s.smallTowerFour) = (_towers[0], _towers[1], _towers[2], _towers[3]);
            (m.smallTowerManager, m.bullOfMinos) = (s, b);
            (_ai.phaseOneBull, _ai.phaseTwoTower, _ai.smallTowerManager) = (b, m, s);
        }

        private static GameObject Enemy(string name, float x, float y)
        {
            // A Vector2 widens to z 0, so every enemy lies in the z = 0 plane.
            var go = new GameObject(name) { tag = "Enemy", layer = SceneBuilder.EnemyLayer };
            go.transform.position = new Vector2(x, y);
            return go;
        }

        private static T Child<T>(string name, GameObject parent) where T : Component, new()
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            // The child stays at its parent's origin. Transform already exists on every object, so
            // GetComponent is tried first, which lets the same helper return the child's
            // Transform.
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        private static Healthbar Bar()
        {
            // The last test expects the main tower's bar to be destroyed when the tower dies.
            var bar = new GameObject("Healthbar").AddComponent<Healthbar>();
            bar.slider = bar.gameObject.AddComponent<Slider>();
            return bar;
        }

        private static Transform Shot<T, TCollider>(string name) where T : Component, new() where TCollider : Collider2D, new()
        {
            var shot = EngineHost.NewPrefab(name);
            shot.AddComponent<Rigidbody2D>();
            shot.AddComponent<TCollider>().isTrigger = true;
            return shot.AddComponent<T>().transform;
        }

        /// <summary>Every live T (each found one is hidden from the search, then shown again).</summary>
        private static List<T> All<T>() where T : Component
        {
            var found = new List<T>();
            // This relies on FindObjectOfType passing over inactive objects. Each hit is
            // deactivated in the loop's step so the next search finds another, and the loop stops
            // when none remain. No frame passes before all are shown again.
            for (T c; (c = Object.FindObjectOfType<T>()) != null; c.gameObject.SetActive(false))
            {
                found.Add(c);
            }
            found.ForEach(c => c.gameObject.SetActive(true));
            return found;
        }

        private static void Step() => EngineHost.Step(0.02f);

        private static void Run(float seconds) => EngineHost.Run(seconds);

        private float Health => _hero.GetCurrentHealth();

        private static void Within(float seconds, Func<bool> done)
        {
            float start = Time.time;
            // Gives up 0.1 s past the target. A condition already true at the start gives 0
            // elapsed and fails for any target above 0.03.
            while (!done() && Time.time - start < seconds + 0.1f)
            {
                Step();
            }
            // Elapsed time must fall within 0.03 s, about one and a half frames, of the target.
            Assert.InRange(Time.time - start, seconds - 0.03f, seconds + 0.03f);
        }

        private void ToPhaseTwo()
        {
            // 1000 damage takes the bull's full 100 at once; the main tower must then be attacking
            // 0.22 s later.
            _bull.DamageTarget(1000f);
            Within(0.22f, () => _main.GetTowerState() == TowerState.Attacking);
        }

        [Fact]
        public void FightStartsThenBullSpinsTowardHero()
        {
            Build();
            Run(1.98f);
            Assert.Equal(BossState.Waiting, _bull.State);
            Step();
            Assert.Equal(BossState.Idle, _bull.State);
            // 2 s of Idle then leads into SpinToWin.
            Run(2f);
            Assert.Equal(BossState.SpinToWin, _bull.State);
            Step();
            AssertNear(new Vector2(0f, -3f), _attacks.rb.velocity);
            // A rotationSpeed of 10 shows as 10° on the axe center after a single frame.
            Assert.Equal(10f, _attacks.axeRotationCenter.eulerAngles.z, 3);
            // With the hero one unit below, the bull stops moving and switches to the axe throw
            // 0.26 s later.
            _hero.SetPosition((Vector2)_bull.transform.position + Vector2.down);
            Step();
            AssertNear(Vector2.zero, _attacks.rb.velocity);
            Within(0.26f, () => _bull.State == BossState.Axetually);
        }

        [Fact]
        public void BullThrowsAxeThenFiresLaserVolleys()
        {
            Build();
            // Stopping the AI's coroutines keeps it from overriding the state set by hand.
            _ai.StopAllCoroutines();
            _bull.ChangeState(BossState.Axetually);
            // Two triggers: the held main axe plus the thrown one.
            Within(0.2f, () => All<AxeHitTrigger>().Count == 2);
            Step();
            // The thrown axe flies straight down at 18 units per second.
            AssertNear(new Vector2(0f, -18f), All<AxeHitTrigger>().Single(axe => axe.Flying).GetComponent<Rigidbody2D>().velocity);
            Within(0.98f, () => _bull.State == BossState.FirinMyLaser);
            _hero.SetPosition(new Vector2(8f, 0f));
            Step();
            Assert.Single(All<LaserProjectile>());
            Run(0.3f);
            Assert.Equal(3, All<LaserProjectile>().Count);
            Run(0.3f);
            Assert.Equal(BossState.Idle, _bull.State);
            var angles = All<LaserProjectile>().Select(l => MathF.Round(tools.getAngleFromVectorFloat(l.GetComponent<Rigidbody2D>().velocity)));
            // Counts rise to 1, 3 and then 6: volleys of one, two and three lasers. Their
            // directions run 240..300 in steps of 15 around 270, with 270 twice. The angles are
            // sorted so the firing order does not matter.
            Assert.Equal(new[] { 240f, 255f, 270f, 270f, 285f, 300f }, angles.OrderBy(x => x));
        }

        [Fact]
        public void AxesAndLasersHitHeroAndTowers()
        {
            Build();
            // One axe starts 2 units above the hero heading down. The other starts 2 units right
            // of tower 0 at (-6,-6) heading left. Only the first is given the hero to damage.
            var toHero = Spawn<AxeHitTrigger>(_attacks.pfBullOfMinosAxe, 0f, -3f);
            var toTower = Spawn<AxeHitTrigger>(_attacks.pfBullOfMinosAxe, -4f, -6f);
            toHero.SetDirection(Vector2.down);
            toTower.SetDirection(Vector2.left);
            (toHero.Flying, toTower.Flying, toHero.PlayerAccess) = (true, true, _hero);
            Run(0.2f);
            // One axe hit costs the hero 20 and sets off a camera shake.
            Assert.Equal(80f, Health);
            Assert.InRange(CinemachineShake.Instance.shakeTime, 0.2f, 0.5f);
            // An axe disables a lit small tower and takes it out of the main tower's active list.
            Assert.Equal(SmallTowerState.PhaseOneDisabled, _towers[0].State);
            Assert.DoesNotContain(_towers[0], _main.activeTowers);

            Spawn<LaserProjectile>(_attacks.pfLaser, 0f, -3.5f).InitProjectile(Vector2.down * 8f, 5f, _hero);
            var laser = Spawn<LaserProjectile>(_attacks.pfLaser, -4f, -6f);
            laser.InitProjectile(Vector2.left * 8f, 5f, _hero);
            Run(0.2f);
            // Lasers of damage 5: one takes the hero from 80 to 75, and the other hits the
            // disabled tower 0 and turns it back on.
            Assert.Equal(75f, Health);
            Assert.Equal(SmallTowerState.PhaseOneEnabled, _towers[0].State);
            Assert.Contains(_towers[0], _main.activeTowers);

            // The held axe sits 1.5 units right of the bull's origin. Standing there costs the
            // bull's damage of 10 within two frames.
            _hero.SetPosition(_bull.transform.position + Vector3.right * 1.5f);
            Run(0.04f);
            Assert.Equal(65f, Health);
        }

        [Fact]
        public void LitConesHurtDarkHeroAndHealBull()
        {
            Build();
            _hero.SetPosition(Vector2.zero);
            Run(0.04f);
            // At the origin all four cones overlap, but a hero in the light state takes nothing.
            Assert.Equal(100f, Health);
            _hero.GetComponent<PlayerSwapState>().isLightState = false;
            _bull.transform.position = Vector3.zero;
            _bull.currentHealth = 98.5f;
            Step();
            // For a dark hero in the cones, each frame takes 1 from the hero and gives 1 to the
            // bull. After one frame the hero goes 100 → 99 and the bull 98.5 → 99.5.
            Assert.Equal((99f, 99.5f), (Health, _bull.currentHealth));
            Run(0.04f);
            // After two more frames the hero is at 97, and the bull's 101.5 is held at maxHealth
            // 100.
            Assert.Equal((97f, 100f), (Health, _bull.currentHealth));
            _manager.DestroyAllSmallTowers(1);
            _bull.currentHealth = 50f;
            Step();
            // With the towers destroyed the cones stop acting, so neither value changes.
            Assert.Equal((97f, 50f), (Health, _bull.currentHealth));
        }

        [Fact]
        public void BullDamageAndDeath()
        {
            Build();
            _bull.DamageTarget(10f, true);
            _bull.DamageTarget(10f);
            _bull.ignoreSameTypeDamage = true;
            _bull.DamageTarget(10f, true);
            // Three calls of 10 leave 75, not 70, so the flag and the second argument cut what at
            // least one call takes.
            Assert.Equal(75f, _bull.currentHealth);
            _bull.DamageTarget(75f);
            Assert.Equal(BossState.Dead, _bull.State);
            Assert.True(_bull.deathExplosion.isPlaying);
            Assert.NotNull(_bull.transform.Find("AudioManager_PfO_mino_bull_death"));
            Assert.All(_towers, t => Assert.Equal(SmallTowerState.PhaseOneDisabled, t.State));
            float y = _bull.transform.position.y;
            Run(0.1f);
            Assert.Null(_bull.GetComponentInChildren<AxeHitTrigger>());
            // 0.1 s after death the axe triggers are gone and the bull has drifted 0.02 to 0.1
            // units up.
            Assert.InRange(_bull.transform.position.y, y + 0.02f, y + 0.1f);
        }

        /// <summary>
        /// Killing the bull while it waits in Idle or between laser volleys must end that wait. No
        /// lasers appear later, phase two runs, and the body keeps sliding up by at least 0.5 in 2
        /// s while staying below 9.5.
        /// </summary>
        [Theory]
        [InlineData(BossState.Idle)]
        [InlineData(BossState.FirinMyLaser)]
        public void BullKilledDuringAWaitStaysDeadAndSlidesOn(BossState waiting)
        {
            Build();
            _ai.StopAllCoroutines();
            _bull.ChangeState(waiting);
            Run(0.5f);
            ToPhaseTwo();
            float y = _bull.transform.position.y;
            Run(2f);
            Assert.Empty(All<LaserProjectile>());
            Assert.All(_towers, t => Assert.Equal(SmallTowerState.PhaseTwoEnabled, t.State));
            Assert.Equal(TowerState.Attacking, _main.GetTowerState());
            Assert.InRange(_bull.transform.position.y, y + 0.5f, 9.5f);
        }

        [Fact]
        public void MainTowerBrightensAndKillPhaseCancels()
        {
            Build();
            var light = _main.GetComponent<Light2D>();
            _towers[0].DestroyTower(1);
            Step();
            // With one of four towers destroyed, the main tower's sprite has a red channel of
            // 0.25.
            Assert.Equal(0.25f, _main.GetComponent<SpriteRenderer>().color.r, 3);
            _manager.DestroyAllSmallTowers(1);
            Run(0.1f);
            // With all towers down, KillPhaseOne starts within 0.1 s, and the light then grows
            // brighter.
            Assert.Equal(TowerState.KillPhaseOne, _main.GetTowerState());
            float intensity = light.intensity;
            Run(0.1f);
            Assert.True(light.enabled && light.intensity > intensity);
            _towers[1].RestoreTower(true, 1);
            Step();
            // Restoring one tower cancels the kill phase: back to Waiting, light off, and the
            // bull's health untouched at 100.
            Assert.Equal(TowerState.Waiting, _main.GetTowerState());
            Assert.False(light.enabled);
            Assert.Equal(100f, _bull.currentHealth);
        }

        [Fact]
        public void KillPhaseEndsInMainTowerAttack()
        {
            Build();
            _manager.DestroyAllSmallTowers(1);
            // The 0.4 s kill phase plus a frame or two: the bull dies 0.44 s after all towers
            // fall, and the main tower attacks 0.2 s later.
            Within(0.44f, () => !_bull.alive);
            Assert.Equal(-99900f, _bull.currentHealth);
            Within(0.2f, () => _main.GetTowerState() == TowerState.Attacking);
            Assert.All(_towers, t => Assert.Equal(SmallTowerState.PhaseTwoEnabled, t.State));
            // Phase-two towers alternate: towers 0 and 2 are light, 1 and 3 are dark.
            Assert.Equal(new[] { true, false, true, false }, _towers.Select(t => t.animator.GetBool("IsLight")));
            Assert.True(_main.GetComponent<BoxCollider2D>().enabled);
            Step();
            var blobs = All<MainTowerAttack>();
            // The first pattern spawns 25 blobs one frame after attacking starts, one exactly on
            // the hero. The pattern index must then move to 1 within 0.48 s.
            Assert.Equal(25, blobs.Count);
            Assert.Contains(blobs, blob => blob.transform.position == (Vector3)_hero.GetPosition());
            Within(0.48f, () => _main.attackPattern == 1);
        }

        [Theory]
        [InlineData(1, 24)]
        [InlineData(2, 25)]
        [InlineData(3, 4)]
        [InlineData(4, 47)]
        public void AttackPatternsSpawnTheirBlobs(int pattern, int count)
        {
            // Each case sets the pattern index before phase two and counts the blobs alive 0.4 s
            // in.
            Build();
            _main.attackPattern = pattern;
            ToPhaseTwo();
            Run(0.4f);
            Assert.Equal(count, All<MainTowerAttack>().Count);
        }

        [Fact]
        public void BlobTelegraphsThenHurtsThenGoes()
        {
            Build();
            var blob = Spawn<MainTowerAttack>(_main.pfMainTowerAttack, 0f, -5f);
            blob.InitAttack(1f, false, 0.3f, 0.2f, 1f, 0.3f, _hero);
            Run(0.1f);
            float size = blob.transform.localScale.x;
            Run(0.1f);
            // The blob grows during its telegraph without hurting the hero (100 at 0.2 s).
            Assert.True(blob.transform.localScale.x > size && Health == 100f);
            Run(0.14f);
            // By 0.34 s it hurts, with the attack particle playing. It still exists at 0.54 s and
            // is destroyed by 0.66 s.
            Assert.True(Health < 100f && blob.attackParticle.isPlaying);
            Run(0.2f);
            Assert.True(blob != null);
            Run(0.12f);
            Assert.True(blob == null);
        }

        [Fact]
        public void PhaseTwoTowersAndMainTowerDeath()
        {
            Build();
            ToPhaseTwo();
            _towers[0].DamageTarget(10f, true);
            _towers[1].DamageTarget(10f, true);
            // The same 10 leaves the light tower 0 at 35 (lost 5) and the dark tower 1 at 30 (lost
            // 10), from 40 each.
            Assert.Equal((35f, 30f), (_towers[0].currentHealth, _towers[1].currentHealth));
            _main.DamageTarget(50f);
            Assert.Equal(90f, _main.currentHealth);
            _towers[0].DamageTarget(70f, false);
            Assert.Equal(SmallTowerState.PhaseTwoDisabled, _towers[0].State);
            // 50 on the main tower removes only 10 (100 → 90). Destroying tower 0 takes 20 more
            // from it (→ 70) and leaves three active towers.
            Assert.Equal((3, 70f), (_main.activeTowers.Count, _main.currentHealth));
            _towers.Skip(1).ToList().ForEach(t => t.DamageTarget(100f, true));
            // The other three tower deaths take 20 each (70 → 10), so this 10 finishes the main
            // tower.
            _main.DamageTarget(10f);
            Step();
            Assert.True(_main.rune.gameObject.activeSelf);
            AssertNear(new Vector3(0f, 6.5f, 0f), _main.rune.position);
            Assert.True(Object.FindObjectOfType<MusicPlayer>().bossDefeated);
            // After the main tower's death the rune shows at (0, 6.5), the music marks the boss
            // defeated, and the destroyed health bar compares equal to null.
            Assert.True(_main.healthbar == null);
        }

        /// <summary>
        /// Instantiates the prefab's transform at (x, y) with no rotation and returns its T.
        /// </summary>
        private static T Spawn<T>(Transform prefab, float x, float y) => Object.Instantiate(prefab, new Vector2(x, y), Quaternion.identity).GetComponent<T>();
    }
}
