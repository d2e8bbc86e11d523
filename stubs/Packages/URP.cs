// Stand-in of the Unity engine (not the engine): URP's 2D light and post-processing volumes, written from the callers in src/.
using System;
using System.Collections.Generic;

namespace UnityEngine.Experimental.Rendering.Universal
{
    /// <summary>Lights nothing; it holds its colour, intensity, radius and shape.</summary>
    public class Light2D : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float pointLightOuterRadius { get; set; } = 1f;

        /// <summary>The freeform shape; written by reflection, as URP offers no setter.</summary>
        private Vector3[] m_ShapePath;

        public Vector3[] shapePath => m_ShapePath;
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>Applies nothing; it holds its profile (made on first use when none was set).</summary>
    public class Volume : Behaviour
    {
        private VolumeProfile _profile;

        public VolumeProfile profile
        {
            get
            {
                if (_profile == null)
                {
                    _profile = ScriptableObject.CreateInstance<VolumeProfile>();
                }
                return _profile;
            }
            set => _profile = value;
        }
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        /// <summary>Finds the component of exactly type T.</summary>
        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (VolumeComponent c in components)
            {
                if (c.GetType() == typeof(T))
                {
                    component = (T)c;
                    return true;
                }
            }
            component = null;
            return false;
        }

        /// <summary>Adds a new T; a profile holds one component of each type.</summary>
        public T Add<T>() where T : VolumeComponent, new()
        {
            if (TryGet(out T _))
            {
                throw new InvalidOperationException("Component already exists in the volume");
            }
            T component = CreateInstance<T>();
            components.Add(component);
            return component;
        }
    }

    public class VolumeComponent : ScriptableObject
    {
    }

    public class VolumeParameter<T>
    {
        protected T m_Value;

        public VolumeParameter(T value)
        {
            m_Value = value;
        }

        public virtual T value
        {
            get => m_Value;
            set => m_Value = value;
        }
    }

    public class Vector4Parameter : VolumeParameter<Vector4>
    {
        public Vector4Parameter(Vector4 value) : base(value)
        {
        }
    }

    /// <summary>A float kept within [min, max] when set.</summary>
    public class ClampedFloatParameter : VolumeParameter<float>
    {
        public float min;
        public float max;

        public ClampedFloatParameter(float value, float min, float max) : base(value)
        {
            this.min = min;
            this.max = max;
        }

        public override float value
        {
            get => m_Value;
            set => m_Value = Mathf.Clamp(value, min, max);
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class LiftGammaGain : VolumeComponent
    {
        public Vector4Parameter lift = new Vector4Parameter(new Vector4(1f, 1f, 1f, 0f));
    }

    public class ChromaticAberration : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }
}
