/*
 * Drives the player character end to end through the input system on a scene built by
 * SceneBuilder. Each test calls Load to build the managers, the hero at the origin in light or
 * dark form and optional turrets, then sends named input actions and runs the loop for a set time
 * before checking position, animator flags, colliders, health, sounds and spawned objects. A sound
 * counts as playing when the hero has a child named AudioManager_PfO_ plus the sound name, and
 * aiming is done by writing a screen position to the mouse. Load fills _s and _enemies inside the
 * scene-building callback, so both are only valid after it.
 */
using System.Linq;
using Cinemachine;
using Example;
using Managers.Projectiles;
using PlayerCharacter;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class HeroTests : EngineTest
    {
        /// <summary>
        /// Holds the hero and its components as captured by the most recent Load.
        /// </summary>
        private HeroScene _s;
        private Target[] _enemies;

        private GameObject Hero => _s.Hero;
        private Animator Anim => Hero.GetComponent<Animator>();
        private Transform Ball => Hero.transform.Find("BallOfDoom");
        private PlayerSwapState Swap => Hero.GetComponent<PlayerSwapState>();

        /// <summary>The managers, the hero at the origin in the given form and quiet turrets at (x, 0).</summary>
        private void Load(bool light, params float[] enemyXs)
        {
            // The builder callback runs during the scene load, so the form is set and the turrets
            // exist before the step below.
            EngineHost.LoadScene(() =>
            {
                WeaponManager weapons = SceneBuilder.BuildManagers();
                GameObject hero = SceneBuilder.BuildHero(Vector2.zero);
                hero.GetComponent<PlayerSwapState>().isLightState = light;
                _s = new HeroScene { Hero = hero, Access = hero.GetComponent<PlayerAccess>(), Main = hero.GetComponent<PlayerCharacterMain>(), Input = hero.GetComponent<PlayerInput>(), Weapons = weapons };
                _enemies = enemyXs.Select(x => SceneBuilder.BuildTurret(new Vector2(x, 0f), _s.Access)).ToArray();
            });
            // Set after LoadScene returns, because the turrets are only created inside the
            // callback.
            foreach (Target t in _enemies)
            {
                t.AutoturretAggressionDistance = 0f;
            }
            // One 0.02 s step lets the new scene run its first frame before a test sends input.
            EngineHost.Step(0.02f);
        }

        /// <summary>
        /// The action goes in first and the loop runs afterwards, so run is the time the action
        /// gets to take effect before the test checks.
        /// </summary>
        private void Send(string action, object value = null, float run = 0f)
        {
            _s.Input.SendAction(action, value);
            EngineHost.Run(run);
        }

        private static void Aim(float x, float y)
        {
            // The main camera turns the world aim point into the pixel position the input system
            // reads from the mouse.
            Mouse.current.position.WriteValue(Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f)));
        }

        private bool HasSound(string name) => Hero.transform.Find("AudioManager_PfO_" + name) != null;

        [Fact]
        public void MoveRunsAtRunSpeedWalksAndFlipsThenStops()
        {
            Load(true);
            _s.Main.runSpeed = 5f;
            // At runSpeed 5 for 1 s the hero is expected to cover exactly 5 units, with flipX set
            // while facing right.
            Send("Movement", new Vector2(1f, 0f), 1f);
            AssertNear(new Vector3(5f, 0f, 0f), Hero.transform.position);
            Assert.True(Anim.GetBool("WalkingSideways"));
            Assert.True(Hero.GetComponent<SpriteRenderer>().flipX);

            // A zero vector stops the hero with no drift and clears both the walking flag and the
            // flip.
            Send("Movement", Vector2.zero, 0.5f);
            AssertNear(new Vector3(5f, 0f, 0f), Hero.transform.position);
            Assert.False(Anim.GetBool("WalkingSideways"));
            Assert.False(Hero.GetComponent<SpriteRenderer>().flipX);
        }

        [Fact]
        public void LightDashTeleportsBringsTheBallAndIsGatedByItsCooldown()
        {
            Load(true);
            // Movement gives the dash its direction without any time passing; the light dash then
            // moves the hero 3 units at once and brings the ball back to the hero's origin.
            Send("Movement", new Vector2(1f, 0f));
            Send("Dash");
            AssertNear(new Vector3(3f, 0f, 0f), Hero.transform.position);
            AssertNear(Vector3.zero, Ball.localPosition);
            Assert.True(HasSound("light_dash"));

            // A single step is well inside the dash cooldown, so the second dash must leave the
            // hero where it is.
            EngineHost.Step(0.02f);
            Vector3 before = Hero.transform.position;
            Send("Dash");
            AssertNear(before, Hero.transform.position);
        }

        [Fact]
        public void DarkDashBoostsWithTheCapsuleForItsDurationAndIsGated()
        {
            Load(false);
            PlayerDash dash = Hero.GetComponent<PlayerDash>();
            // After 0.1 s the dark dash has raised the speed to DarkDashSpeed and swapped the box
            // collider for the capsule.
            Send("Dash", null, 0.1f);
            Assert.Equal(dash.DarkDashSpeed, _s.Main.runSpeed);
            Assert.True(Hero.GetComponent<CapsuleCollider2D>().enabled);
            Assert.False(Hero.GetComponent<BoxCollider2D>().enabled);

            // By 0.3 s in total the dash is over and the default speed and box collider are back.
            EngineHost.Run(0.2f);
            Assert.Equal(_s.Main.DefaultPlayerSpeed, _s.Main.runSpeed);
            Assert.False(Hero.GetComponent<CapsuleCollider2D>().enabled);
            Assert.True(Hero.GetComponent<BoxCollider2D>().enabled);

            // A dash straight afterwards is gated by the cooldown, so nothing changes.
            Send("Dash", null, 0.1f);
            Assert.False(dash.DarkIsDashing);
            Assert.Equal(_s.Main.DefaultPlayerSpeed, _s.Main.runSpeed);
        }

        [Fact]
        public void SwapFlipsFormAnimatorsAndLightsAndIsGated()
        {
            Load(false);
            // From dark, one swap turns on light form, the hero and orb animator flags, and the
            // light-form light, and hides the dark-form light object.
            Send("SwapState");
            Assert.True(Swap.isLightState);
            Assert.True(Anim.GetBool("LightState"));
            Assert.True(Swap.orbAnimator.GetBool("IsLight"));
            Assert.True(Swap.lighformLight.enabled);
            Assert.False(Swap.darkformLight.activeSelf);

            // This second swap comes with no time in between and is blocked; after the 0.6 s run
            // the third swap goes through and reverses every flag.
            Send("SwapState", null, 0.6f);
            Assert.True(Swap.isLightState);
            Send("SwapState");
            Assert.False(Swap.isLightState);
            Assert.False(Anim.GetBool("LightState"));
            Assert.False(Swap.orbAnimator.GetBool("IsLight"));
            Assert.False(Swap.lighformLight.enabled);
            Assert.True(Swap.darkformLight.activeSelf);
        }

        [Fact]
        public void MeleeHitsTheAimedEnemyWithTheFormsWeaponOncePerCooldown()
        {
            // Turrets at x = 1, where the mouse aims, and at x = -1 behind the hero.
            Load(false, 1f, -1f);
            Animator melee = _s.Weapons.MeleeAnimator;
            Aim(1f, 0f);
            // The dark swing takes 20: 100 to 80, while the turret behind stays at 100.
            Send("FireMelee", null, 0.3f);
            Assert.Equal(80f, _enemies[0].currentHealth);
            Assert.Equal(100f, _enemies[1].currentHealth);
            Assert.True(melee.GetBool("DarkMelee"));

            // With the action still held the swing repeats once its cooldown passes, taking the
            // aimed turret from 80 to 60.
            EngineHost.Run(0.3f);
            Assert.Equal(60f, _enemies[0].currentHealth);

            // This send ends the held attack; the form is switched to light before the next press.
            Send("FireMelee");
            _s.Access.SetIsLightState(true);
            Send("FireMelee", null, 0.02f);
            // The light swing takes 15: 60 to 45, and the turret behind is still untouched.
            Assert.Equal(45f, _enemies[0].currentHealth);
            Assert.True(melee.GetBool("LightMelee"));
            Assert.Equal(100f, _enemies[1].currentHealth);
        }

        /// <summary>
        /// Builds an enemy-layer trigger projectile at (x, y) heading left at speed 5, as the
        /// velocity check on the unparried shot confirms.
        /// </summary>
        private static Projectile EnemyShot(float x, float y, bool light)
        {
            GameObject go = new GameObject("Shot") { tag = "Projectile", layer = SceneBuilder.EnemyLayer };
            go.transform.position = new Vector2(x, y);
            go.AddComponent<Rigidbody2D>();
            CircleCollider2D collider = go.AddComponent<CircleCollider2D>();
            collider.isTrigger = true;
            collider.radius = 0.15f;
            Projectile shot = go.AddComponent<Projectile>();
            shot.InitialiseProjectile(5f, Vector2.left, 10f, true, light);
            return shot;
        }

        [Fact]
        public void DarkSwingParriesADarkShotTowardTheMouseWhichThenHurtsTheEnemy()
        {
            Load(false, 5f);
            Aim(5f, 0f);
            // The dark shot sits in the swing's path at (1.5, 0) and the light one just above it.
            Projectile dark = EnemyShot(1.5f, 0f, false), light = EnemyShot(1.5f, 0.5f, true);
            Send("FireMelee", null, 0.02f);
            // The parried dark shot is expected to head for the mouse at 11 units per second,
            // while the light shot keeps its -5 because a dark swing only parries dark shots.
            AssertNear(new Vector3(11f, 0f, 0f), dark.GetComponent<Rigidbody2D>().velocity);
            Assert.True(dark.wasParried);
            AssertNear(new Vector3(-5f, 0f, 0f), light.GetComponent<Rigidbody2D>().velocity);
            Assert.False(light.wasParried);

            // The returned shot reaches the turret at x = 5 and takes 10 off its health.
            EngineHost.Run(0.4f);
            Assert.Equal(90f, _enemies[0].currentHealth);
        }

        [Fact]
        public void DarkRangedFiresGrowingShotsFromTheBallAtItsRate()
        {
            Load(false, 5f);
            Aim(5f, 0f);
            // Ball position before firing; the shot is expected to appear 0.5 along the aim
            // direction from it and fly at 12 units per second.
            Vector2 ball = Ball.position;
            Send("FireRanged", null, 0.02f);
            DarkProjectilePlayerWeapon shot = Object.FindObjectOfType<DarkProjectilePlayerWeapon>();
            Vector2 dir = (new Vector2(5f, 0f) - ball).normalized;
            AssertNear(ball + dir * 0.5f, shot.transform.position);
            AssertNear(dir * 12f, shot.GetComponent<Rigidbody2D>().velocity);
            Assert.True(Ball.GetComponent<Animator>().GetBool("IsFiring"));
            float angle = Ball.eulerAngles.z;

            EngineHost.Run(0.3f);
            // The ball turns while firing is held, the shot's damage grows past 5 in flight, and
            // it reaches the turret.
            Assert.NotEqual(angle, Ball.eulerAngles.z);
            Assert.True(shot.Damage > 5f);
            Assert.True(_enemies[0].currentHealth < 100f);
            EngineHost.Run(0.2f);
            // By 0.52 s the projectile manager's ID counter reads 2, showing one more shot at the
            // firing rate.
            Assert.Equal(2, ProjectileManager.instance.getProjectileID());

            // This send releases the fire; the ball stops turning, IsFiring clears, and the first
            // shot's damage is expected to end at 15.
            Send("FireRanged", null, 0.02f);
            angle = Ball.eulerAngles.z;
            EngineHost.Run(3f);
            Assert.Equal(angle, Ball.eulerAngles.z);
            Assert.False(Ball.GetComponent<Animator>().GetBool("IsFiring"));
            Assert.Equal(15f, shot.Damage);
        }

        /// <summary>
        /// Counts how many of the three beam parts exist, found by their clone names.
        /// </summary>
        private static int BeamParts() => new[] { "LightBeam(Clone)", "LightParticleStart(Clone)", "LightParticleEnd(Clone)" }.Count(n => GameObject.Find(n) != null);

        [Fact]
        public void LightRangedBeamHurtsUntilReleaseSwapOrMelee()
        {
            Load(true, 5f);
            Aim(5f, 0f);
            // The held beam spawns all three parts and its sound, takes 2 health on the first
            // frame, puts the end particle 0.5 from the turret centre, and takes another 2 after
            // 0.12 s.
            Send("FireRanged", null, 0.02f);
            Assert.Equal(3, BeamParts());
            Assert.True(HasSound("light_range"));
            Assert.Equal(98f, _enemies[0].currentHealth);
            Assert.Equal(0.5f, Vector3.Distance(new Vector3(5f, 0f, 0f), GameObject.Find("LightParticleEnd(Clone)").transform.position), 3);
            EngineHost.Run(0.12f);
            Assert.Equal(96f, _enemies[0].currentHealth);

            // Releasing fire removes the three parts and the sound.
            Send("FireRanged", null, 0.02f);
            Assert.Equal(0, BeamParts());
            Assert.False(HasSound("light_range"));

            // Pressed again, the beam returns, and a swap to dark form removes it.
            Send("FireRanged", null, 0.12f);
            Assert.Equal(3, BeamParts());
            Send("SwapState", null, 0.02f);
            Assert.Equal(0, BeamParts());
            Assert.False(HasSound("light_range"));

            // The 0.5 s wait lets the swap cooldown pass; swapping back to light with fire still
            // held brings the beam back, and pressing melee then removes it.
            EngineHost.Run(0.5f);
            Send("SwapState", null, 0.12f);
            Assert.Equal(3, BeamParts());
            Send("FireMelee", null, 0.02f);
            Assert.Equal(0, BeamParts());
            Assert.False(HasSound("light_range"));
        }

        [Fact]
        public void HitsHurtShakeAndSoundAndALethalOneFadesAndReloads()
        {
            Load(false);
            // A 25-point hit leaves 75, moves the health slider to 75, sets camera shake amplitude
            // to 2.5, spawns dark hit particles and plays the hit sound.
            _s.Main.DamageTarget(25f, false);
            Assert.Equal(75f, _s.Main.currentHealth);
            Assert.Equal(75f, Object.FindObjectOfType<Slider>().value);
            Assert.Equal(2.5f, Object.FindObjectOfType<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain);
            Assert.NotNull(GameObject.Find("HitParticlesDark(Clone)"));
            Assert.True(HasSound("player_hit"));

            // With canDie off, 80 more leaves the health at -5 without death or losing input.
            _s.Main.canDie = false;
            _s.Main.DamageTarget(80f, false);
            Assert.Equal(-5f, _s.Main.currentHealth);
            Assert.False(Anim.GetBool("IsDead"));
            Assert.True(_s.Input.enabled);

            _s.Main.canDie = true;
            _s.Main.DamageTarget(1f, false);
            // Two hits in a row leave exactly one player_hit sound child, so the sound object is
            // reused rather than added again.
            _s.Main.DamageTarget(1f, false);
            Assert.Single(Hero.transform.Cast<Transform>(), t => t.name == "AudioManager_PfO_player_hit");
            Assert.True(Anim.GetBool("IsDead"));
            Assert.False(_s.Input.enabled);
            // The lift of the volume's LiftGammaGain is expected near 1.4 at 0.74 s, while the
            // hero still exists.
            Object.FindObjectOfType<Volume>().profile.TryGet(out LiftGammaGain lgg);
            EngineHost.Run(0.74f);
            Assert.Equal(1.4f, lgg.lift.value.x, 0.02f);
            Assert.True(Hero != null);

            // After 0.8 s more the StartingRoom scene is active and the hero is gone; the null
            // check relies on Unity's equality for destroyed objects.
            EngineHost.Run(0.8f);
            Assert.Equal("StartingRoom", SceneManager.GetActiveScene().name);
            Assert.True(Hero == null);
        }

        [Fact]
        public void PauseTogglesTheMenuAndTimeOrWarnsWithoutOne()
        {
            Load(true);
            GameObject menu = GameObject.Find("PauseMenuGO").GetComponent<PauseMenu>().menu;
            Send("Pause");
            Assert.True(menu.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            Send("Pause");
            Assert.False(menu.activeSelf);
            Assert.Equal(1f, Time.timeScale);

            string warning = null;
            // Keeps the last warning-level message; other log types leave the captured value
            // unchanged.
            Application.LogCallback log = (message, trace, type) => warning = type == LogType.Warning ? message : warning;
            Application.logMessageReceived += log;
            // Object.Destroy takes effect at the end of the frame, hence the step before pausing.
            Object.Destroy(GameObject.Find("PauseMenuGO"));
            EngineHost.Step(0.02f);
            Send("Pause");
            // The handler is removed before asserting so later logs cannot overwrite the captured
            // warning.
            Application.logMessageReceived -= log;
            Assert.Equal("There is no Pause Menu UI in this scene ! Add it !", warning);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void CheatsWorkOnlyWhenAllowedAndTimeScaleZeroFreezesCooldowns()
        {
            Load(true);
            // Starting in light form: god mode turns canDie off, the swap goes to dark, and the
            // timescale cheat sets time to 0.
            Send("GodMode");
            Assert.False(_s.Main.canDie);
            Send("SwapState");
            Send("Timescale", null, 1f);
            Assert.Equal(0f, Time.timeScale);
            // At timeScale 0 the swap cooldown has not run down despite a second of loop time, so
            // this swap is blocked.
            Send("SwapState");
            Assert.False(Swap.isLightState);
            // Toggling time back to 1 and waiting 0.6 s lets the next swap return to light.
            Send("Timescale", null, 0.6f);
            Assert.Equal(1f, Time.timeScale);
            Send("SwapState");
            Assert.True(Swap.isLightState);

            _s.Main.canDie = true;
            // With both permission flags off the cheats are ignored: canDie stays on and time
            // stays at 1.
            _s.Main.allowGodModeActivation = false;
            _s.Main.allowTimeScaleAdjustment = false;
            Send("GodMode");
            Send("Timescale");
            Assert.True(_s.Main.canDie);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void BallHoversBehindTheMovementAndSnapsBackWhenFar()
        {
            Load(true);
            // The ball eases toward a spot behind the last movement, so a 0.06 tolerance is used:
            // (-0.8, 0.6) after moving right and (0.8, 0.6) after moving left.
            Send("Movement", new Vector2(1f, 0f), 0.5f);
            Send("Movement", Vector2.zero, 1f);
            AssertNear(new Vector3(-0.8f, 0.6f, 0f), Ball.localPosition, 0.06f);
            Send("Movement", new Vector2(-1f, 0f), 0.5f);
            Send("Movement", Vector2.zero, 1f);
            AssertNear(new Vector3(0.8f, 0.6f, 0f), Ball.localPosition, 0.06f);

            // At 4 units out the ball is expected to snap back to the hero's origin within one
            // step.
            _s.Access.BoDSetPositionLocal(new Vector2(4f, 0f));
            EngineHost.Step(0.02f);
            AssertNear(Vector3.zero, Ball.localPosition);

            _s.Access.BoDSetPositionGlobal(new Vector2(2f, 1f));
            // The expected (2, 1.5) is the ball plus 0.5 along (0, 5) normalized; aiming from the
            // ball at the point (0, 5) would give about (1.78, 1.45) instead.
            AssertNear(new Vector2(2f, 1.5f), _s.Access.BoDCalculateShootingOrigin(new Vector2(0f, 5f)));
        }

        [Fact]
        public void BallIsNotSnappedWhileNearItsLeftSpotInADarkDash()
        {
            // For 15 steps (0.3 s) of a dark dash the ball stays more than 0.5 from the hero, so
            // the far-away snap is not applied.
            Load(false);
            Send("Movement", new Vector2(1f, 0f), 0.5f);
            Send("Dash");
            for (int i = 0; i < 15; i++)
            {
                EngineHost.Step(0.02f);
                Assert.True(Ball.localPosition.magnitude > 0.5f);
            }
        }

        [Fact]
        public void BallKeepsOutOfABlockingColliderButNotOfTheHerosLayers()
        {
            Load(true);
            // A 0.2 by 3 wall at (0, 0.6) stands between the hero and the ball's left hover spot
            // at (-0.8, 0.6).
            GameObject wall = new GameObject("Wall");
            wall.transform.position = new Vector2(0f, 0.6f);
            wall.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 3f);
            Send("Movement", new Vector2(1f, 0f), 0.02f);
            Send("Movement", Vector2.zero);
            // For 50 steps the ball must stay right of x = 0.1, held out by the wall.
            for (int i = 0; i < 50; i++)
            {
                EngineHost.Step(0.02f);
                Assert.True(Ball.position.x > 0.1f);
            }

            // On the ball's own layer the wall no longer blocks, and the ball settles at its hover
            // spot.
            wall.layer = SceneBuilder.BallLayer;
            EngineHost.Run(1f);
            AssertNear(new Vector3(-0.8f, 0.6f, 0f), Ball.localPosition, 0.06f);
        }

        [Fact]
        public void MeleeParksRangedFireWhichResumesAfterUnlessReleased()
        {
            Load(false);
            // Holding ranged and then pressing melee parks the ranged fire and makes the dark
            // melee weapon active; releasing melee brings back firing ranged with the dark ranged
            // weapon.
            Send("FireRanged", null, 0.02f);
            Send("FireMelee", null, 0.02f);
            Assert.False(_s.Access.GetIsFiringRanged());
            Assert.Same(_s.Weapons._darkMeleeWeapon, _s.Access.GetActiveWeapon());
            Send("FireMelee", null, 0.02f);
            Assert.True(_s.Access.GetIsFiringRanged());
            Assert.Same(_s.Weapons._darkRangedWeapon, _s.Access.GetActiveWeapon());

            // Pressing melee, releasing ranged while it is parked and then releasing melee leaves
            // nothing firing.
            Send("FireMelee");
            Send("FireRanged");
            Send("FireMelee", null, 0.02f);
            Assert.False(_s.Access.GetIsFiring());
        }
    }
}
