/*
 * Exercises core helpers through the test engine host: the cooldown manager ticking in scaled
 * time, the phone and digit input validators, the angle and rotation helpers in tools, and the
 * triangle mesh builder that also fills a collider and a 2D light. Only the cooldown test loads a
 * scene and advances the loop.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using Utils;
using Xunit;

namespace Tests
{
    public class CoreTests : EngineTest
    {
        [Fact]
        public void CooldownCountsDownInScaledTimeAndStopsAtZero()
        {
            EngineHost.LoadScene(() => new GameObject("Managers").AddComponent<CooldownManager>());
            var cooldown = new Cooldown(1f);
            // After half a second of a 1 s cooldown, 0.5 s is expected to remain.
            CooldownManager.instance.startCooldown(cooldown);
            EngineHost.Run(0.5f);
            Assert.Equal(0.5f, cooldown.currentCooldown, 3);

            // Starting a cooldown that is already running is expected to leave its remaining time
            // as it is, not restart it.
            CooldownManager.instance.startCooldown(cooldown);
            Assert.Equal(0.5f, cooldown.currentCooldown, 3);

            // With timeScale at zero the half second of running changes nothing, so the countdown
            // uses scaled time.
            Time.timeScale = 0f;
            EngineHost.Run(0.5f);
            Assert.Equal(0.5f, cooldown.currentCooldown, 3);

            Time.timeScale = 1f;
            // resetCooldown restores the full length of 1 at once, before any frame runs.
            CooldownManager.instance.resetCooldown(cooldown);
            Assert.Equal(1f, cooldown.currentCooldown);
            // Running 1.1 s overshoots the 1 s length; the value is expected to stop at exactly 0
            // and stay there on later frames.
            EngineHost.Run(1.1f);
            Assert.Equal(0f, cooldown.currentCooldown);
            EngineHost.Run(0.1f);
            Assert.Equal(0f, cooldown.currentCooldown);
        }

        [Fact]
        public void ValidatorsFormatDigitsAndRejectLetters()
        {
            TMP_InputValidator phone = ScriptableObject.CreateInstance<TMP_PhoneNumberValidator>();
            string text = "";
            int pos = 0;
            // The ten digits go in one keystroke at a time, and the validator inserts the
            // brackets, space and dash itself.
            foreach (char c in "1234567890") phone.Validate(ref text, ref pos, c);
            Assert.Equal("(123) 456-7890", text);
            // A returned char 0 means the character was rejected.
            Assert.Equal((char)0, phone.Validate(ref text, ref pos, 'a'));

            TMP_InputValidator digits = ScriptableObject.CreateInstance<TMP_DigitValidator>();
            text = "12";
            // An accepted digit is returned and appended: "12" plus '3' gives "123", while 'x'
            // returns 0 and leaves the text unchanged.
            Assert.Equal('3', digits.Validate(ref text, ref pos, '3'));
            Assert.Equal((char)0, digits.Validate(ref text, ref pos, 'x'));
            Assert.Equal("123", text);
        }

        [Fact]
        public void AnglesAndRotations()
        {
            // Straight down reads as 270 rather than -90, so angles run from 0 to 360.
            Assert.Equal(270f, tools.getAngleFromVectorFloat(new Vector3(0, -1, 0)), 3);
            // A positive 90 degree turn takes +x to +y, which is counterclockwise.
            AssertNear(new Vector2(0, 1), tools.rotateVector2D(new Vector2(1, 0), 90f));
            AssertNear(new Vector3(0, 1, 0), tools.RotateAroundAxis(new Vector3(1, 0, 0), 90f));
        }

        [Fact]
        public void TriangleMeshSetsColliderPointsAndMirroredLightPath()
        {
            var go = new GameObject("Cone");
            var collider = go.AddComponent<PolygonCollider2D>();
            var light = go.AddComponent<Light2D>();
            Mesh mesh = MeshTools.CreateTriangleMesh(collider, light, new Vector2(0, 2), 90f, -90f, 1f, 2f);

            Vector3[] expected = { Vector3.zero, new Vector3(-1, 0, 0), new Vector3(2, 0, 0) };
            for (int i = 0; i < 3; i++)
            {
                AssertNear(expected[i], collider.points[i]);
                // The light path holds the same corners negated and in reverse order: index 0
                // takes -expected[0], index 1 takes -expected[2] and index 2 takes -expected[1].
                AssertNear(-expected[(3 - i) % 3], light.shapePath[i]);
            }
            Assert.Equal(new[] { 0, 1, 2 }, mesh.triangles);
        }
    }
}
