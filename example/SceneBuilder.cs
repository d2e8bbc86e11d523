/*
 * Builds the hero's scene from empty GameObjects. BuildManagers makes the shared managers,
 * weapons, camera, pause menu and health bar. BuildHero then finds the Healthbar and WeaponManager
 * among them with FindObjectOfType, and BuildTurret aims the turret at the hero's PlayerAccess.
 * BuildHeroScene calls the three in that order and gathers the parts in a HeroScene. Prefab,
 * ShotPrefab and the dash particles come from EngineHost.NewPrefab, and AddSounds appends blank
 * clips to the AudioManager's Sounds array.
 */
using System.Linq;
using Cinemachine;
using Managers.Projectiles;
using PlayerCharacter;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

namespace Example
{
    /// <summary>What BuildHeroScene made, for the program and the tests to reach.</summary>
    public class HeroScene
    {
        public GameObject Hero;
        public PlayerAccess Access;
        public PlayerCharacterMain Main;
        public PlayerInput Input;
        public WeaponManager Weapons;
        public Target Turret;
    }

    /// <summary>
    /// Builds the hero's scene in code, in place of scene and prefab files (art is a blank
    /// placeholder). Call it inside EngineHost.LoadScene, managers first; values may change until
    /// Awake.
    /// </summary>
    public static class SceneBuilder
    {
        /// <summary>
        /// The turret and its shots are on EnemyLayer, which melee hits and parries. The ball's
        /// raycasts (7 to 10) and the light beam (8 and 9) skip the hero, the ball and its shots.
        /// </summary>
        public const int EnemyLayer = 6, HeroLayer = 8, BallLayer = 9, ShotLayer = 9;

        /// <summary>The sounds the hero's code plays.</summary>
        public static readonly string[] HeroSounds = { "player_hit", "light_dash", "light_melee", "dark_melee", "light_range", "parry_succ" };

        /// <summary>The managers, the hero and one turret.</summary>
        public static HeroScene BuildHeroScene(Vector2 heroPosition, Vector2 turretPosition)
        {
            // Managers must come first: without them, BuildHero's FindObjectOfType lookups return
            // null and the WeaponManager assignment at its end throws.
            WeaponManager weapons = BuildManagers();
            GameObject hero = BuildHero(heroPosition);
            PlayerAccess access = hero.GetComponent<PlayerAccess>();
            return new HeroScene
            {
                Hero = hero,
                Access = access,
                Main = hero.GetComponent<PlayerCharacterMain>(),
                Input = hero.GetComponent<PlayerInput>(),
                Weapons = weapons,
                Turret = BuildTurret(turretPosition, access)
            };
        }

        /// <summary>
        /// The managers and weapons, camera and shake, volume, pause menu and health bar.
        /// </summary>
        public static WeaponManager BuildManagers()
        {
            GameObject managers = new GameObject("Managers");
            managers.AddComponent<CooldownManager>();
            managers.AddComponent<ProjectileManager>();
            managers.AddComponent<InputManager>();
            AudioManager audio = managers.AddComponent<AudioManager>();
            audio.DefaultFolder = Child("Sounds", managers);
            // An empty array rather than null, so AddSounds can Append to it.
            audio.Sounds = new Sound[0];
            // AddSounds looks the AudioManager up with FindObjectOfType, so it must come after the
            // AddComponent above.
            AddSounds(HeroSounds);

            WeaponManager weapons = managers.AddComponent<WeaponManager>();
            weapons.PfDarkRangedWeapon = ShotPrefab<DarkProjectilePlayerWeapon>("DarkProjectile", ShotLayer, "Untagged");
            // A dark shot that starts at 5 and gains its starting damage each second reaches the
            // cap of 15 after 2 seconds of flight.
            weapons.DarkRangedWeaponDamage = 5f;
            weapons.DarkRangedWeaponMaxDamage = 15f;
            weapons.DarkRangedWeaponFireRate = 0.4f;
            weapons.DarkRangedWeaponBulletSpeed = 12f;
            // LightRangedWeapon reads a LineRenderer from each beam it instantiates from its
            // prefab, so this prefab carries one.
            weapons.PfLightRangedWeapon = Prefab<LineRenderer>("LightBeam");
            weapons.LightRangedWeaponDamage = 2f;
            weapons.LightRangedWeaponFireRate = 0.1f;
            weapons.lightParticleStart = Prefab<ParticleSystem>("LightParticleStart").gameObject;
            weapons.lightParticleEnd = Prefab<ParticleSystem>("LightParticleEnd").gameObject;
            weapons.DarkMeleeWeaponDamage = 20f;
            weapons.DarkMeleeWeaponFireRate = 0.5f;
            weapons.DarkMeleeWeaponAttackRange = 2f;
            weapons.LightMeleeWeaponDamage = 15f;
            weapons.LightMeleeWeaponFireRate = 0.4f;
            weapons.LightMeleeWeaponAttackRange = 2f;
            // Shifting 1 by 6 gives the mask 64, so layer 6 is the only layer in it.
            weapons.EnemyLayers = 1 << EnemyLayer;
            GameObject melee = new GameObject("MeleeAnimation");
            weapons.MeleeAnimator = melee.AddComponent<Animator>();
            weapons.animationSource = melee.transform;
            weapons.lightParryParticle = Prefab<ParticleSystem>("LightParryParticle");
            weapons.darkParryParticle = Prefab<ParticleSystem>("DarkParryParticle");

            // The MainCamera tag lets Camera.main find this camera, which Program uses to turn aim
            // points into screen pixels; the orthographic camera sits 10 units in front of the
            // objects at z 0.
            GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.transform.position = new Vector3(0f, 0f, -10f);
            camera.AddComponent<Camera>().orthographic = true;
            GameObject playerCam = new GameObject("PlayerCam");
            // AddCinemachineComponent puts the noise component on the same object; an amplitude
            // gain of 0 means no shake until something raises it.
            playerCam.AddComponent<CinemachineVirtualCamera>().AddCinemachineComponent<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain = 0f;
            playerCam.AddComponent<CinemachineShake>();
            new GameObject("Global Volume").AddComponent<Volume>().profile.Add<LiftGammaGain>();

            GameObject pause = new GameObject("PauseMenuGO");
            GameObject menu = Child("Menu", pause);
            // The menu starts hidden to match PauseMenu.paused starting false; each Toggle flips
            // both and sets Time.timeScale to 0 or 1.
            menu.SetActive(false);
            pause.AddComponent<PauseMenu>().menu = menu;
            GameObject bar = new GameObject("Healthbar");
            // A new Slider's range is 0 to 1 and it clamps value into that range;
            // Healthbar.SetMaxheath sets maxValue before value, so 100 is kept rather than clamped
            // to 1.
            bar.AddComponent<Healthbar>().slider = bar.AddComponent<Slider>();
            return weapons;
        }

        /// <summary>
        /// The hero in light form with its ball; it takes the scene's Healthbar and WeaponManager.
        /// </summary>
        public static GameObject BuildHero(Vector2 position)
        {
            // Layer 8 is one of the two layers that LightRangedWeapon's raycast mask leaves out,
            // so the beam passes through the hero.
            GameObject hero = new GameObject("Hero") { tag = "Player", layer = HeroLayer };
            hero.transform.position = position;
            hero.AddComponent<SpriteRenderer>();
            Animator animator = hero.AddComponent<Animator>();
            // LightState true matches PlayerSwapState.isLightState and the orb's IsLight below, so
            // all three start in light form.
            animator.SetBool("LightState", true);
            hero.AddComponent<Rigidbody2D>();
            hero.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1.2f);
            hero.AddComponent<CapsuleCollider2D>().size = new Vector2(0.8f, 1.2f);
            hero.AddComponent<PlayerInput>().currentControlScheme = "Keyboard&Mouse";
            PlayerAccess access = hero.AddComponent<PlayerAccess>();

            PlayerCharacterMain main = hero.AddComponent<PlayerCharacterMain>();
            main.playerAccess = access;
            // Finds the Healthbar made by BuildManagers; this is null if BuildManagers has not
            // run.
            main.healthbar = Object.FindObjectOfType<Healthbar>();
            main.animator = animator;
            main.pfPlayerHitParticlesLight = Prefab<ParticleSystem>("HitParticlesLight");
            main.pfPlayerHitParticlesDark = Prefab<ParticleSystem>("HitParticlesDark");
            main.DefaultPlayerSpeed = 4f;
            main.runSpeed = 4f;
            main.maxHealth = 100f;
            main.canDie = true;
            main.allowGodModeActivation = true;
            main.allowTimeScaleAdjustment = true;
            main.deathFadeTime = 1.5f;
            main.deathMaxFadeLift = 0.8f;

            PlayerDash dash = hero.AddComponent<PlayerDash>();
            // Unlike Prefab, this prefab keeps its ParticleSystem on a child named Particles, not
            // on the root.
            GameObject darkDash = EngineHost.NewPrefab("DarkDashParticles");
            Child("Particles", darkDash).AddComponent<ParticleSystem>();
            dash.pfDarkDashParticles = darkDash.transform;
            dash.pfLightDashParticles = Prefab<SpriteRenderer>("LightDashParticles");
            dash.DashAnimator = animator;
            dash.DarkDashCooldown = 1f;
            dash.DarkDashDuration = 0.25f;
            dash.DarkDashSpeed = 12f;
            dash.LightDashCooldown = 1f;
            dash.LightDashDistance = 3f;

            // Layer 9 is the other layer the beam's mask leaves out; the local position (0.8, 0.6)
            // puts the ball up and to the right of the hero's centre.
            GameObject ball = Child("BallOfDoom", hero, BallLayer);
            ball.transform.localPosition = new Vector3(0.8f, 0.6f, 0f);
            ball.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
            Animator orb = ball.AddComponent<Animator>();
            orb.SetBool("IsLight", true);
            ball.AddComponent<Rigidbody2D>();
            BallOfDoomMovement movement = ball.AddComponent<BallOfDoomMovement>();
            movement.SpotMissedIsOkayAmount = 0.05f;
            movement.MovementSpeed = 6f;
            movement.CatchupDistanceTeleport = 3f;
            movement.SafeSpotCheckAmount = 8;
            movement.SafeSpotMaxCheckAngle = 180f;
            ball.AddComponent<BallOfDoomFire>().fireOriginOffset = 0.5f;
            ball.AddComponent<BallOfDoomAI>();
            hero.AddComponent<PlayerFire>().orbAnimator = orb;

            PlayerSwapState swap = hero.AddComponent<PlayerSwapState>();
            swap.isLightState = true;
            swap.playerAnimator = animator;
            swap.orbAnimator = orb;
            swap.swapCooldown = 0.5f;
            swap.useDarkformLight = true;
            // The light-form light is on an active child, while the dark-form object is switched
            // off below, to match the light start.
            swap.lighformLight = Child("LightformLight", hero).AddComponent<Light2D>();
            swap.darkformLight = Child("DarkformLight", hero);
            swap.darkformLight.AddComponent<Light2D>();
            swap.darkformLight.SetActive(false);

            // FindObjectOfType returns the first WeaponManager it finds, so with one in the scene
            // this is the one from BuildManagers.
            Object.FindObjectOfType<WeaponManager>()._playerAccess = access;
            return hero;
        }

        /// <summary>A turret that shoots at target; its barrel is its first child.</summary>
        public static Target BuildTurret(Vector2 position, PlayerAccess target)
        {
            // Layer 6 puts the turret on the only layer in WeaponManager.EnemyLayers.
            GameObject turret = new GameObject("Turret") { tag = "Enemy", layer = EnemyLayer };
            turret.transform.position = position;
            Child("Barrel", turret, EnemyLayer);
            turret.AddComponent<CircleCollider2D>().radius = 0.5f;
            Target script = turret.AddComponent<Target>();
            script.playerAccess = target;
            script.maxHealth = 100f;
            // Turret shots share the enemy layer and carry the Projectile tag, while the hero's
            // dark shots are Untagged on layer 9.
            script.PfAutoturret = ShotPrefab<Projectile>("TurretProjectile", EnemyLayer, "Projectile");
            script.AutoturretDamage = 10f;
            script.AutoturretFireRate = 1f;
            script.AutoturretBulletSpeed = 6f;
            // Program builds the turret 6 units from the hero, within this distance of 8.
            script.AutoturretAggressionDistance = 8f;
            return script;
        }

        /// <summary>
        /// Adds to the scene's AudioManager a Sound with a blank half-second clip for each name;
        /// after its Awake, with the AudioSource that Awake makes.
        /// </summary>
        public static void AddSounds(params string[] names)
        {
            AudioManager manager = Object.FindObjectOfType<AudioManager>();
            foreach (string name in names)
            {
                // 22050 samples at 44100 Hz in one channel last 22050 / 44100 = 0.5 seconds; the
                // final false makes the clip non-streamed.
                AudioClip clip = AudioClip.Create(name, 22050, 1, 44100, false);
                Sound sound = new Sound { name = name, clip = clip, volume = 1f, pitch = 1f };
                // Only a manager that is already AudioManager.instance gets an AudioSource here;
                // otherwise the Sound is added without one.
                if (AudioManager.instance == manager)
                {
                    sound.source = manager.gameObject.AddComponent<AudioSource>();
                    sound.source.clip = sound.clip;
                }
                // Append and ToArray make a new, longer array each time; names are not checked, so
                // adding a name twice leaves two Sounds with that name.
                manager.Sounds = manager.Sounds.Append(sound).ToArray();
            }
        }

        private static GameObject Child(string name, GameObject parent, int layer = 0)
        {
            GameObject child = new GameObject(name) { layer = layer };
            // With worldPositionStays set to false, the child's local position stays at zero, so
            // it sits on its parent and any later localPosition is relative to it.
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        private static Transform Prefab<T>(string name) where T : Component, new()
        {
            GameObject prefab = EngineHost.NewPrefab(name);
            prefab.AddComponent<T>();
            return prefab.transform;
        }

        private static Transform ShotPrefab<T>(string name, int layer, string tag) where T : Projectile, new()
        {
            GameObject shot = EngineHost.NewPrefab(name);
            shot.layer = layer;
            shot.tag = tag;
            shot.AddComponent<Rigidbody2D>();
            CircleCollider2D collider = shot.AddComponent<CircleCollider2D>();
            // As a trigger with radius 0.15, the shot reports overlaps instead of colliding; the
            // Rigidbody2D added above lets Unity send those trigger events.
            collider.isTrigger = true;
            collider.radius = 0.15f;
            shot.AddComponent<T>();
            return shot.transform;
        }
    }
}
