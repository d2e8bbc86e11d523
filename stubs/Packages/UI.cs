// Stand-in of the Unity engine (not the engine): UI Slider, SceneManager and the small types src/ only imports, written from the callers in src/.
using System;

namespace UnityEngine.UI
{
    /// <summary>Shows nothing; value stays within [minValue, maxValue], re-clamped when they change.</summary>
    public class Slider : MonoBehaviour
    {
        private float _minValue;
        private float _maxValue = 1f;
        private float _value;

        public float minValue
        {
            get => _minValue;
            set
            {
                _minValue = value;
                this.value = _value;
            }
        }

        public float maxValue
        {
            get => _maxValue;
            set
            {
                _maxValue = value;
                this.value = _value;
            }
        }

        public float value
        {
            get => _value;
            set => _value = Mathf.Clamp(value, _minValue, _maxValue);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    /// <summary>There are no scene files: loading a scene records its name and clears the running
    /// scene, and the host builds the next one.</summary>
    public static class SceneManager
    {
        private static string _activeSceneName = "";

        public static void LoadScene(string sceneName)
        {
            _activeSceneName = sceneName;
            EngineHost.ClearScene();
        }

        public static Scene GetActiveScene() => new Scene(_activeSceneName);
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Routes no UI events; only its type is used.</summary>
    public class EventSystem : MonoBehaviour
    {
    }
}

namespace UnityEngine.PlayerLoop
{
    /// <summary>A player-loop phase marker; only its namespace is imported.</summary>
    public struct TimeUpdate
    {
    }
}

namespace UnityEngine.Serialization
{
    /// <summary>Names the field's old serialized name; nothing reads it here.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
            this.oldName = oldName;
        }

        public string oldName { get; }
    }
}
