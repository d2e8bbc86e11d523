/*
 * Drives the game's scene components through an engine test host and checks what they do frame by
 * frame: turret aiming and cooldown, projectile hits and their light or dark form, obstacle
 * fading, audio and music, camera shake, input, and several helper methods. Most tests build a
 * scene inside EngineHost.LoadScene, then advance time with Step (one frame of the given length)
 * or Run (a span of time) and assert on the objects left behind. The private helpers build
 * unit-sized colliders, enemies with 100 health and projectiles, so each test only sets positions.
 */
using System.Collections.Generic;
using System.Reflection;
using Cinemachine;
using Enemies.Boshy;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.InputSystem;
using Xunit;

namespace Tests
{
    public class WorldTests : EngineTest
    {
        /// <summary>An enemy that keeps the form of the last damage it took.</summary>
        public class Probe : EnemieBase
        {
            public bool LastLight;

            public override void DamageTarget(float damage, bool isLightDamage)
            {
                LastLight = isLightDamage;
                base.DamageTarget(damage, isLightDamage);
            }
        }

        /// <summary>
        /// Builds a tagged object with a 1×1 BoxCollider2D at the given position; the tag and layer
        /// are what the game code matches on when something hits it.
        /// </summary>
        private static GameObject Solid(string name, string tag, Vector2 position, int layer = 0)
        {
            var go = new GameObject(name) { tag = tag, layer = layer };
            go.transform.position = position;
            go.AddComponent<BoxCollider2D>().size = Vector2.one;
            return go;
        }

        /// <summary>
        /// Adds enemy type T to a Solid named after the type and sets maxHealth to 100; the tests
        /// expect currentHealth to start at 100 as well.
        /// </summary>
        private static T Solid<T>(string tag, Vector2 position) where T : EnemieBase, new()
        {
            T enemy = Solid(typeof(T).Name, tag, position).AddComponent<T>();
            enemy.maxHealth = 100f;
            return enemy;
        }

        /// <summary>
        /// Builds a trigger projectile of radius 0.15 with a Rigidbody2D and an optional Light2D of
        /// intensity 2. The asserts that follow expect each hit from these shots to take 7 health
        /// (100 to 93 to 86, and 50 to 43).
        /// </summary>
        private static Projectile Shoot(Vector2 direction, bool enemy, bool light, bool withLight = false)
        {
            var go = new GameObject("Shot") { tag = "Projectile" };
            go.AddComponent<Rigidbody2D>();
            CircleCollider2D collider = go.AddComponent<CircleCollider2D>();
            collider.isTrigger = true;
            collider.radius = 0.15f;
            if (withLight) go.AddComponent<Light2D>().intensity = 2f;
            Projectile shot = go.AddComponent<Projectile>();
            shot.InitialiseProjectile(10f, direction, 7f, enemy, light);
            return shot;
        }

        /// <summary>
        /// Adds a ProjectileManager before the test's own objects, so ProjectileManager.instance is
        /// set in every world built this way.
        /// </summary>
        private static void LoadWorld(System.Action build)
        {
            EngineHost.LoadScene(() =>
            {
                new GameObject("Managers").AddComponent<ProjectileManager>();
                build();
            });
        }

        /// <summary>
        /// Captures the AudioManager from inside the scene callback, so LoadScene must run the
        /// build before it returns. Sounds starts empty and SceneBuilder.AddSounds fills it; the
        /// tests then index Sounds[0] as the first name given.
        /// </summary>
        private static AudioManager LoadAudio(params string[] sounds)
        {
            AudioManager audio = null;
            EngineHost.LoadScene(() =>
            {
                audio = new GameObject("Audio").AddComponent<AudioManager>();
                audio.DefaultFolder = new GameObject("Sounds");
                audio.Sounds = new Sound[0];
                SceneBuilder.AddSounds(sounds);
            });
            return audio;
        }

        /// <summary>
        /// Writes a private instance field by reflection; a misspelled field name makes GetField
        /// return null and the SetValue call throw.
        /// </summary>
        private static void SetField(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        [Fact]
        public void TurretAimsFiresOnItsCooldownAndItsShotHurtsTheHero()
        {
            HeroScene s = null;
            EngineHost.LoadScene(() =>
            {
                s = SceneBuilder.BuildHeroScene(Vector2.zero, new Vector2(3f, 0f));
                s.Turret.AutoturretAggressionDistance = 5f;
            });
            EngineHost.Step(0.02f);
            Assert.Equal(90f, s.Turret.transform.GetChild(0).eulerAngles.z, 3);
            Projectile shot = Object.FindObjectOfType<Projectile>();
            AssertNear(new Vector3(2f, 0f, 0f), shot.transform.position);

            // Within 0.4 s the shot hits and the hero drops to 90 health. No second shot exists by
            // 0.92 s, but one does by 1.04 s, which places the cooldown's next shot between those
            // times.
            EngineHost.Run(0.4f);
            Assert.Equal(90f, s.Main.currentHealth, 3);
            Assert.True(shot == null);
            EngineHost.Run(0.5f);
            Assert.Null(Object.FindObjectOfType<Projectile>());
            EngineHost.Run(0.12f);
            Assert.NotNull(Object.FindObjectOfType<Projectile>());
        }

        [Fact]
        public void TurretRangeUsesThePredictedHeroAndTheTurretDiesAtZeroHealth()
        {
            HeroScene s = null;
            EngineHost.LoadScene(() =>
            {
                s = SceneBuilder.BuildHeroScene(Vector2.zero, new Vector2(10f, 0f));
                s.Turret.AutoturretAggressionDistance = 5f;
            });
            // With the hero 10 units out and a range of 5, the turret never fires.
            EngineHost.Run(0.2f);
            Assert.Null(Object.FindObjectOfType<Projectile>());

            // The hero starts at 4.7, just inside range, and moves away. After the frame it is
            // more than 5 units away, yet a shot exists, so the range check did not use the hero's
            // position after the move.
            s.Hero.transform.position = new Vector3(4.7f, 0f, 0f);
            s.Input.SendAction("Movement", new Vector2(1f, 0f));
            EngineHost.Step(0.02f);
            Assert.True(Vector3.Distance(s.Hero.transform.position, s.Turret.transform.position) > 5f);
            Assert.NotNull(Object.FindObjectOfType<Projectile>());

            // 99 damage leaves the turret alive; 1 more takes it to zero, and it is gone one frame
            // later.
            s.Turret.DamageTarget(99f, true);
            EngineHost.Step(0.02f);
            Assert.True(s.Turret != null);
            s.Turret.DamageTarget(1f, false);
            EngineHost.Step(0.02f);
            Assert.True(s.Turret == null);
        }

        [Fact]
        public void PlayerShotHurtsAnEnemyInItsFormLosesItsBodyAndEachShotHasItsId()
        {
            Probe enemy = null;
            LoadWorld(() => enemy = Solid<Probe>("Enemy", new Vector2(2f, 0f)));
            // A player shot that hits an Enemy passes on its dark form and loses its Rigidbody2D,
            // but the object stays alive at that point.
            Projectile dark = Shoot(Vector2.right, false, false);
            EngineHost.Run(0.2f);
            Assert.Equal(93f, enemy.currentHealth, 3);
            Assert.False(enemy.LastLight);
            Assert.True(dark != null);
            Assert.Null(dark.GetComponent<Rigidbody2D>());

            Projectile light = Shoot(Vector2.right, false, true);
            // Projectile ids rise by one for each new shot.
            Assert.Equal(dark.Id + 1, light.Id);
            EngineHost.Run(0.2f);
            Assert.Equal(86f, enemy.currentHealth, 3);
            Assert.True(enemy.LastLight);
        }

        [Fact]
        public void EnemyShotsHurtEnemiesOnlyWhenParriedAndMirrorsPassDamageToBoshy()
        {
            Probe enemy = null;
            BoshyAI boshy = null;
            LoadWorld(() =>
            {
                enemy = Solid<Probe>("Enemy", new Vector2(2f, 0f));
                boshy = new GameObject("Boshy").AddComponent<BoshyAI>();
                // BoshyAI is disabled so that its own behaviour cannot change the health the test
                // measures.
                boshy.enabled = false;
                boshy.currentHealth = 50f;
                Solid("Hand", "EnemyMirror", new Vector2(-2f, 0f)).AddComponent<BoshyPart>().BoshyAI = boshy;
            });
            // An unparried enemy shot leaves the enemy at full health and keeps its Rigidbody2D,
            // unlike the player shot in the previous test.
            Projectile plain = Shoot(Vector2.right, true, false);
            EngineHost.Run(0.2f);
            Assert.Equal(100f, enemy.currentHealth, 3);
            Assert.NotNull(plain.GetComponent<Rigidbody2D>());

            // Setting wasParried lets an enemy shot damage enemies, and it passes on its light
            // form.
            Projectile parried = Shoot(Vector2.right, true, true);
            parried.wasParried = true;
            EngineHost.Run(0.2f);
            Assert.Equal(93f, enemy.currentHealth, 3);
            Assert.True(enemy.LastLight);

            // A player shot fired left hits the EnemyMirror-tagged hand, and its BoshyPart hands
            // the 7 damage to the linked BoshyAI (50 to 43).
            Shoot(Vector2.left, false, false);
            EngineHost.Run(0.2f);
            Assert.Equal(43f, boshy.currentHealth, 3);
        }

        [Fact]
        public void ShotOnAnObstacleStopsFadesItsLightAndIsRemoved()
        {
            LoadWorld(() => Solid("Wall", "Obstacle", new Vector2(1f, 0f)));
            Projectile shot = Shoot(Vector2.right, false, false, true);
            // Registers the shot with the manager created by LoadWorld.
            ProjectileManager.instance.addProjectile(shot);
            Light2D light = shot.GetComponent<Light2D>();
            // Two frames let the shot reach the wall at x=1 and stop, which removes both its body
            // and its collider.
            EngineHost.Step(0.02f);
            EngineHost.Step(0.02f);
            Assert.Null(shot.GetComponent<Rigidbody2D>());
            Assert.Null(shot.GetComponent<CircleCollider2D>());

            // The intensity is about 1 after roughly 1.54 s and the shot is removed between 3.0
            // and 3.06 s. This fits a linear fade from 2 to 0 over about three seconds.
            EngineHost.Run(1.5f);
            Assert.Equal(1f, light.intensity, 1);
            EngineHost.Run(1.46f);
            Assert.True(shot != null);
            EngineHost.Run(0.06f);
            Assert.True(shot == null);
            Assert.True(light.intensity <= 0.01f);
            EngineHost.Step(0.02f);
        }

        [Fact]
        public void SoundPlaysOnAChildAtGameVolumeUntilItsClipEnds()
        {
            // The source volume is GameVolume times the sound's own volume, 0.5 × 0.8 = 0.4, and
            // the pitch is passed through unchanged.
            PlayerPrefs.SetFloat("GameVolume", 0.5f);
            AudioManager audio = LoadAudio("x");
            audio.Sounds[0].volume = 0.8f;
            audio.Sounds[0].pitch = 1.5f;
            var speaker = new GameObject("Speaker");
            AudioSource source = audio.PlayFromGameObject("x", speaker, 1f);
            // The sound is played on a child named AudioManager_PfO_ plus the sound name, which is
            // how SoundAlreadyExists finds it again.
            GameObject child = AudioSimpleAccess.SoundAlreadyExists(speaker, "x");
            Assert.Equal("AudioManager_PfO_x", child.name);
            Assert.Same(speaker.transform, child.transform.parent);
            Assert.Same(child, source.gameObject);
            Assert.Same(audio.Sounds[0].clip, source.clip);
            Assert.Equal(0.4f, source.volume, 5);
            Assert.Equal(1.5f, source.pitch, 5);
            Assert.True(source.isPlaying);

            // The child and its source last past 0.48 s and are gone by 0.5 s.
            EngineHost.Run(0.48f);
            Assert.True(AudioSimpleAccess.DoesItStillExist(source));
            EngineHost.Run(0.02f);
            Assert.Null(AudioSimpleAccess.SoundAlreadyExists(speaker, "x"));
            Assert.False(AudioSimpleAccess.DoesItStillExist(source));
        }

        [Fact]
        public void SoundAtALocationUnknownNamesBadBlendAndDefaultVolume()
        {
            AudioManager audio = LoadAudio("x");
            // With no GameVolume stored in this test, the setting reads 1.
            Assert.Equal(1f, audio.GameVolumeSetting);
            // A located sound gets a holder named AudioManager_PfL_ plus the name, placed under
            // DefaultFolder at the given point (z = 0). The source volume is 0.025, not the 1.0
            // game volume.
            AudioSource source = audio.PlayFromLocation("x", new Vector2(3f, 4f));
            Transform holder = source.transform.parent;
            Assert.Equal("AudioManager_PfL_x", holder.name);
            Assert.Same(audio.DefaultFolder.transform, holder.parent);
            AssertNear(new Vector3(3f, 4f, 0f), holder.position);
            Assert.Equal(0.025f, source.volume, 5);

            source.spatialBlend = 0.3f;
            // A blend of 2 is out of the 0–1 range, so the value 0.3 set earlier stays.
            AudioSimpleAccess.SetSpatialBlend(source, 2f);
            Assert.Equal(0.3f, source.spatialBlend);
            EngineHost.Run(0.5f);
            Assert.True(holder == null);

            var warnings = new List<string>();
            Application.LogCallback log = (message, _, type) => { if (type == LogType.Warning) warnings.Add(message); };
            Application.logMessageReceived += log;
            // Unknown names return null and log one warning per call, and leave no holder behind
            // in DefaultFolder.
            Assert.Null(audio.PlayFromGameObject("nope", audio.gameObject));
            Assert.Null(audio.PlayFromLocation("nope", Vector2.zero));
            Application.logMessageReceived -= log;
            Assert.Equal(new[] { "Sound: nope not found!", "Sound: nope not found!" }, warnings);
            EngineHost.Step(0.02f);
            Assert.Equal(0, audio.DefaultFolder.transform.childCount);
        }

        [Fact]
        public void MusicLoopsTheRoomThemeThenFadesItIntoTheVictoryTheme()
        {
            // The room theme plays at the MusicVolume value, 0.5. A player whose room theme name
            // is empty creates no child at all.
            PlayerPrefs.SetFloat("MusicVolume", 0.5f);
            LoadAudio("room", "victory");
            MusicPlayer music = new GameObject("Music").AddComponent<MusicPlayer>();
            music.roomThemeName = "room";
            music.victoryThemeName = "victory";
            music.volumeReductionPerFrame = 0.25f;
            MusicPlayer silent = new GameObject("Silent").AddComponent<MusicPlayer>();
            silent.roomThemeName = "";
            EngineHost.Step(0.02f);
            AudioSource room = AudioSimpleAccess.SoundAlreadyExists(music.gameObject, "room").GetComponent<AudioSource>();
            Assert.Equal(0.5f, room.volume, 5);
            Assert.Equal(0, silent.transform.childCount);
            // By 0.6 s the first room source has been destroyed and a new playing one has replaced
            // it, which is how the theme loops.
            EngineHost.Run(0.58f);
            Assert.True(room == null);
            room = AudioSimpleAccess.SoundAlreadyExists(music.gameObject, "room").GetComponent<AudioSource>();
            Assert.True(room.isPlaying);

            // Once bossDefeated is set, the victory theme starts at 0.5 and the room theme loses
            // volumeReductionPerFrame each frame (0.5, then 0.25, then 0), stopping when it
            // reaches zero.
            music.bossDefeated = true;
            EngineHost.Step(0.02f);
            Assert.Equal(0.25f, room.volume, 5);
            Assert.Equal(0.5f, AudioSimpleAccess.SoundAlreadyExists(music.gameObject, "victory").GetComponent<AudioSource>().volume, 5);
            EngineHost.Step(0.02f);
            Assert.Equal(0f, room.volume, 5);
            Assert.False(room.isPlaying);
        }

        [Fact]
        public void CameraShakeFadesToZeroOverItsTime()
        {
            EngineHost.LoadScene(() => SceneBuilder.BuildManagers());
            var noise = Object.FindObjectOfType<CinemachineBasicMultiChannelPerlin>();
            // The shake starts at the given amplitude and frequency. The amplitude falls to about
            // half by 0.26 s, reaches 0 at the 0.5 s duration, and stays there.
            CinemachineShake.Instance.ShakePlayerCam(2f, 1f, 0.5f);
            Assert.Equal(2f, noise.m_AmplitudeGain);
            Assert.Equal(1f, noise.m_FrequencyGain);
            EngineHost.Run(0.26f);
            Assert.Equal(1f, noise.m_AmplitudeGain, 1);
            EngineHost.Run(0.24f);
            Assert.Equal(0f, noise.m_AmplitudeGain);
            EngineHost.Run(0.1f);
            Assert.Equal(0f, noise.m_AmplitudeGain);
        }

        [Fact]
        public void AntiLightScalesItsColourAndSetsItsRadiusOnStart()
        {
            Light2D light = null;
            EngineHost.LoadScene(() =>
            {
                var go = new GameObject("AntiLight");
                light = go.AddComponent<Light2D>();
                AntiLight2D anti = go.AddComponent<AntiLight2D>();
                // Start multiplies the RGBA vector by the multiplier, (1,0,0,1) × 2 = (2,0,0,2),
                // and copies outerRadius to the light's outer radius.
                anti.hackColorRGBA = new Vector4(1f, 0f, 0f, 1f);
                anti.multiplier = 2f;
                anti.outerRadius = 3f;
            });
            EngineHost.Step(0.02f);
            Assert.Equal(new Color(2f, 0f, 0f, 2f), light.color);
            Assert.Equal(3f, light.pointLightOuterRadius);
        }

        [Fact]
        public void InputManagerReadsTheMouseThroughTheCameraAndTheControlScheme()
        {
            EngineHost.LoadScene(() =>
            {
                SceneBuilder.BuildManagers();
                SceneBuilder.BuildHero(Vector2.zero).GetComponent<PlayerInput>().currentControlScheme = "Gamepad";
            });
            // With the camera at (3,4), the screen centre maps to world (3,4). Passing true
            // returns the raw screen position instead.
            Camera.main.transform.position = new Vector3(3f, 4f, -10f);
            var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
            Mouse.current.position.WriteValue(centre);
            Vector3 world = InputManager.instance.getMousePosition();
            Assert.Equal(3f, world.x, 4);
            Assert.Equal(4f, world.y, 4);
            AssertNear(centre, InputManager.instance.getMousePosition(true));
            // The control scheme is read from the hero's PlayerInput.
            Assert.Equal("Gamepad", InputManager.instance.getActiveControlScheme());
        }

        [Fact]
        public void DropdownSampleWritesTheSelectionOrAnError()
        {
            // DropdownSample needs no scene; its serialized fields are filled by reflection.
            var go = new GameObject("Sample");
            DropdownSample sample = go.AddComponent<DropdownSample>();
            TextMeshProUGUI text = go.AddComponent<TextMeshProUGUI>();
            TMP_Dropdown without = new GameObject("Without").AddComponent<TMP_Dropdown>();
            TMP_Dropdown with = new GameObject("With").AddComponent<TMP_Dropdown>();
            SetField(sample, "text", text);
            SetField(sample, "dropdownWithoutPlaceholder", without);
            SetField(sample, "dropdownWithPlaceholder", with);
            without.value = 1;
            with.value = 2;
            sample.OnButtonClick();
            // The two values are written as "1 - 2" under a header. A value of -1 on the
            // placeholder dropdown produces the error text instead.
            Assert.Equal("Selected values:\n1 - 2", text.text);
            with.value = -1;
            sample.OnButtonClick();
            Assert.Equal("Error: Please make a selection", text.text);
        }

        [Fact]
        public void PredictedShootingMeetsACrossingTargetAndGivesUpOnAFasterOne()
        {
            var tool = new tools();
            Vector2 target = new Vector2(10f, 0f);
            // Aiming from the origin at speed 5 at a target at (10,0) moving up gives (10,7.5).
            // The shot flies 12.5 units in 2.5 s, the same time the target takes to cover 7.5 at
            // 3, which the next assert checks.
            Vector2 aim = tool.predictedShooting(Vector2.zero, target, Vector2.up, new Vector2(3f, 3f), 5f);
            AssertNear(new Vector2(10f, 7.5f), aim);
            Assert.Equal(aim.magnitude / 5f, (aim - target).magnitude / 3f, 4);
            // A target that outruns the speed-5 shot gets no lead, and the method returns its
            // current position.
            Assert.Equal(target, tool.predictedShooting(Vector2.zero, target, Vector2.right, new Vector2(10f, 10f), 5f));
        }

        [Fact]
        public void PointListPicksWhatItsLastSegmentPointsAtPastTheHeroLayers()
        {
            GameObject wall = null;
            EngineHost.LoadScene(() =>
            {
                // Along the ray from the origin to the right, the hero at 2 and the ball at 3 sit
                // on the hero and ball layers and are passed over.
                Solid("Hero", "Player", new Vector2(2f, 0f), SceneBuilder.HeroLayer);
                Solid("Ball", "Untagged", new Vector2(3f, 0f), SceneBuilder.BallLayer);
                Solid("Side", "Untagged", new Vector2(0f, 3f));
                wall = Solid("Wall", "Untagged", new Vector2(5f, 0f));
            });
            // Only the last segment, from the origin toward (1,0), is cast, so Side at (0,3) near
            // the first segment is not picked and the wall at 5 is returned.
            var points = new List<Vector2> { new Vector2(0f, 5f), Vector2.zero, Vector2.right };
            Assert.Same(wall, tools.GetGameObjectFromPointList(points));
        }

        [Fact]
        public void MeleeDrawingIsAHundredAndTwoPointFanForHalfASecond()
        {
            var origin = new Vector3(1f, 1f, 0f);
            // Position 1 is origin + (√2,√2), a point at radius 2 and 45 degrees from the facing
            // direction. The fan starts and ends at the origin, and the line is destroyed between
            // 0.48 s and 0.5 s.
            tools.DrawMeleeAttack(2f, origin, Vector3.right);
            LineRenderer line = Object.FindObjectOfType<LineRenderer>();
            Assert.Equal(102, line.positionCount);
            AssertNear(origin, line.GetPosition(0));
            AssertNear(origin + new Vector3(Mathf.Sqrt(2f), Mathf.Sqrt(2f), 0f), line.GetPosition(1));
            AssertNear(origin, line.GetPosition(101));
            EngineHost.Run(0.48f);
            Assert.True(line != null);
            EngineHost.Run(0.02f);
            Assert.True(line == null);
        }
    }
}
