using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts on an empty scene with default time, seeded Random and no saved prefs, and
    /// fails if a message threw while the loop ran.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected EngineTest()
        {
            EngineHost.Reset();
            PlayerPrefs.DeleteAll();
            UnityEngine.Random.InitState(7);
        }

        protected static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
        {
            Assert.True((expected - actual).magnitude <= tolerance, $"expected {expected}, got {actual}");
        }

        public void Dispose()
        {
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
