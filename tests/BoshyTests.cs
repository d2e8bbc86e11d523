/*
 * Drives the Boshy boss fight through the engine host: each test builds a scene with the hero, the
 * boss, its body part and a swipe arm carrying a blade and a nested tip, then advances time in
 * 0.02 s frames and checks states, angles, sounds and health. Build fills the fields of BoshyAI,
 * Swipe and SwipeChild by hand, so a test depends only on what it sets there. StepUntil and
 * EndPass move the clock forward to a state change. EndPass also reseeds UnityEngine.Random on
 * every frame, so the action chosen at the end of a pass can be repeated.
 */
using System;
using System.Collections.Generic;
using Enemies.Boshy;
using Example;
using PlayerCharacter;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Tests
{
    public class BoshyTests : EngineTest
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so these fields only ever hold
        /// the current test's scene.
        /// </summary>
        private GameObject _hero;
        private BoshyAI _boshy;
        private Swipe _swipe;
        private Animator _telegraph;

        /// <summary>
        /// Boshy at the origin with its body part (radius 1) and a swipe of maxAngle 90 whose blade
        /// spans x 1.5..2.5 and whose nested tip spans x 3..4 at rest.
        /// </summary>
        private void Build(Vector2 heroPosition)
        {
            EngineHost.LoadScene(() =>
            {
                SceneBuilder.BuildManagers();
                SceneBuilder.AddSounds("boshy_swipe_telegraph", "boshy_swipe");
                _hero = SceneBuilder.BuildHero(heroPosition);
                GameObject boss = new GameObject("Boshy") { tag = "Enemy", layer = SceneBuilder.EnemyLayer };
                _boshy = boss.AddComponent<BoshyAI>();
                _boshy.maxHealth = 100f;
                GameObject body = Child("Body", boss, 0f);
                body.tag = "EnemyMirror";
                body.layer = SceneBuilder.EnemyLayer;
                body.AddComponent<CircleCollider2D>().radius = 1f;
                body.AddComponent<BoshyPart>().BoshyAI = _boshy;
                _swipe = Child("Swipe", boss, 0f).AddComponent<Swipe>();
                _boshy.swipe = _swipe;
                _swipe.playerAccess = _hero.GetComponent<PlayerAccess>();
                _swipe.boshyAI = _boshy;
                _swipe.bossBody = body.transform;
                // With Swipetime 0.5 and maxAngle 90, the angle tests expect 90 × remaining time /
                // 0.5. For example, 0.02 s into a pass gives 86.4°.
                _swipe.Swipetime = 0.5f;
                _swipe.SwipeTelegraphTime = 0.4f;
                _swipe.SwipeDamage = 10f;
                _swipe.maxAngle = 90f;
                GameObject blade = Blade("Blade", _swipe.gameObject, 2f);
                // Only the blade gets an Animator, and the same one is kept as _telegraph so tests
                // can read its parameters.
                blade.GetComponent<SwipeChild>().animator = _telegraph = blade.AddComponent<Animator>();
                Blade("Tip", blade, 1.5f);
            });
        }

        private static GameObject Child(string name, GameObject parent, float x)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            // The x is applied after parenting with worldPositionStays false, so it is local: the
            // tip's 1.5 adds to the blade's 2 to give world x 3.5.
            child.transform.localPosition = new Vector3(x, 0f, 0f);
            return child;
        }

        private static GameObject Blade(string name, GameObject parent, float x)
        {
            GameObject blade = Child(name, parent, x);
            BoxCollider2D collider = blade.AddComponent<BoxCollider2D>();
            collider.isTrigger = true;
            collider.size = new Vector2(1f, 0.5f);
            blade.AddComponent<SwipeChild>();
            return blade;
        }

        private static int StepUntil(Func<bool> done)
        {
            int frames = 0;
            // The 100-frame cap (2 s) ends a wait whose condition never comes true. The returned
            // count lets a test check how many frames a phase took.
            for (; !done() && frames < 100; frames++)
            {
                EngineHost.Step(0.02f);
            }
            return frames;
        }

        private float Angle => _swipe.transform.eulerAngles.z;

        /// <summary>Runs the pass to its end, where ChooseAction draws from the seeded Random.</summary>
        private void EndPass(SwipeState pass, int seed)
        {
            // The seed is set just before each frame is stepped. That way the draw on the frame
            // that ends the pass starts from a known seed, whatever was drawn on earlier frames.
            StepUntil(() => _swipe.State == pass);
            StepUntil(() =>
            {
                UnityEngine.Random.InitState(seed);
                return _swipe.State != pass;
            });
        }

        [Fact]
        public void FirstUpdateStartsTheTelegraphWithOneSound()
        {
            Build(new Vector2(-3f, 0f));
            // The set collects the sound objects seen on every telegraph frame. A single entry
            // means the telegraph sound object is made once, not once per frame.
            var sounds = new HashSet<GameObject>();
            EngineHost.Step(0.02f);
            Assert.Equal(SwipeState.Telegraph, _swipe.State);
            Assert.Equal(BossDecision.Swipe, _boshy.State);
            Assert.True(_telegraph.GetBool("SwipeIsActive"));
            StepUntil(() =>
            {
                foreach (Transform child in _swipe.transform)
                {
                    if (child.name == "AudioManager_PfO_boshy_swipe_telegraph") sounds.Add(child.gameObject);
                }
                return _swipe.State != SwipeState.Telegraph;
            });
            Assert.Single(sounds);
        }

        [Fact]
        public void AfterTheTelegraphTheSwipeTurnsFromMaxAngleWithTheCooldown()
        {
            Build(new Vector2(-3f, 0f));
            // The 0.4 s telegraph is 20 frames of 0.02 s; the range allows up to two frames of
            // slack.
            Assert.InRange(StepUntil(() => _swipe.State == SwipeState.Attack), 20, 22);
            EngineHost.Step(0.02f);
            Assert.NotNull(AudioSimpleAccess.SoundAlreadyExists(_swipe.gameObject, "boshy_swipe"));
            // One frame into the 0.5 s pass, 0.48 s remain, so the arm stands at 90 × 0.48 / 0.5 =
            // 86.4°. The expected 43.2° after 0.24 s more shows the angle falls linearly toward 0.
            Assert.Equal(90f * 0.48f / 0.5f, Angle, 2);
            EngineHost.Run(0.24f);
            Assert.Equal(90f * 0.24f / 0.5f, Angle, 2);
            Assert.Equal(SwipeState.Attack, _swipe.State);
        }

        [Fact]
        public void EndOfPassReturnsAndTelegraphsAgainOrSwipesBack()
        {
            Build(new Vector2(-3f, 0f));
            // With seed 1 the attack pass ends by returning to maxAngle and telegraphing again.
            // Seed 2 below makes it swing back instead.
            EndPass(SwipeState.Attack, 1);
            Assert.Equal(SwipeState.Return, _swipe.State);
            EngineHost.Step(0.02f);
            Assert.Equal(90f, Angle, 2);
            Assert.Equal(SwipeState.Telegraph, _swipe.State);
            Assert.Equal(BossDecision.Swipe, _boshy.State);

            EndPass(SwipeState.Attack, 2);
            Assert.Equal(SwipeState.AttackBack, _swipe.State);
            Assert.Equal(BossDecision.SwipeTwo, _boshy.State);
            EngineHost.Run(0.1f);
            // 0.1 s into the back swing the expected angle is 90 × 0.1 / 0.5 = 18°, so AttackBack
            // climbs from 0 rather than falling from 90.
            Assert.Equal(90f * 0.1f / 0.5f, Angle, 2);
        }

        [Fact]
        public void SwipeChildrenHitTheHeroOncePerContact()
        {
            Build(new Vector2(-3f, 0f));
            var main = _hero.GetComponent<PlayerCharacterMain>();
            // The blade covers x 1.5..2.5 and the tip 3..4. Each visit lasts three frames yet
            // costs 10 (SwipeDamage) only once. At x 2 and then 3.5 the hero is hit, at -3 nothing
            // is touched, and returning to 2 after leaving counts as a new contact. All visits end
            // by 0.24 s, inside the 0.4 s telegraph, so the arm stays at rest.
            float[] expected = { 90f, 80f, 80f, 70f };
            float[] places = { 2f, 3.5f, -3f, 2f };
            for (int i = 0; i < places.Length; i++)
            {
                _hero.transform.position = new Vector3(places[i], 0f, 0f);
                EngineHost.Run(0.06f);
                Assert.Equal(expected[i], main.currentHealth);
            }
        }

        [Fact]
        public void MeleeAndProjectileHitsOnThePartHurtTheBossUntilItDies()
        {
            Build(new Vector2(-2.5f, 0f));
            // Puts the mouse over the boss origin so the hero's aimed attacks point at the body.
            Mouse.current.position.WriteValue(Camera.main.WorldToScreenPoint(Vector3.zero));
            var input = _hero.GetComponent<PlayerInput>();
            EngineHost.Step(0.02f);
            input.SendAction("FireMelee");
            EngineHost.Step(0.02f);
            // One melee hit takes the boss from 100 to 85.
            Assert.Equal(85f, _boshy.currentHealth);

            input.SendAction("FireMelee");
            input.SendAction("SwapState");
            input.SendAction("FireRanged");
            StepUntil(() => _boshy.currentHealth < 85f);
            // The drop is held to 5..5.5 after the swap and the ranged shot, so the second
            // FireMelee must not land another 15 before the projectile does.
            Assert.InRange(85f - _boshy.currentHealth, 5f, 5.5f);

            _boshy.currentHealth = 1f;
            // The wait ends when the boss object is destroyed, since a destroyed Unity object
            // compares equal to null.
            StepUntil(() => _boshy == null);
            Assert.True(_boshy == null);
        }
    }
}
