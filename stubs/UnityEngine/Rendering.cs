// Stand-in for Unity's rendering and animation (UnityEngine): cameras, renderers, materials, the skybox and
// animators keep what is set on them for the start's show command; nothing is drawn or animated.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.GetValueOrDefault(name);
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.GetValueOrDefault(name);

        public override string ToString() => string.Join("  ", colors.Select(pair => pair.Key + " " + pair.Value));
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; } = new Material();
    }

    public class Camera : Behaviour
    {
        internal override string Show() => enabled ? "camera on" : "camera off";
    }

    public class Renderer : Component
    {
        public Material material { get; set; } = new Material();

        internal override string Show() => material.ToString() is { Length: > 0 } colours ? colours : null;
    }

    /// <summary>
    /// Keeps its parameters until it is disabled; a trigger reads as a bool that stays set.
    /// </summary>
    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public override bool enabled
        {
            get => base.enabled;
            set
            {
                if (!value) parameters.Clear();
                base.enabled = value;
            }
        }

        public static int StringToHash(string name)
        {
            // string.GetHashCode changes from run to run on .NET, so these ids, unlike Unity's
            // stable ones, hold only within one process.
            int hash = name.GetHashCode();
            names[hash] = name;
            return hash;
        }

        public void SetBool(string name, bool value) => parameters[name] = value;
        /// <summary>
        /// An id that did not come from StringToHash throws KeyNotFoundException here, while Unity
        /// only warns about an unknown parameter.
        /// </summary>
        public void SetBool(int id, bool value) => SetBool(names[id], value);
        public bool GetBool(string name) => parameters.GetValueOrDefault(name) is true;
        public bool GetBool(int id) => GetBool(names[id]);
        public void SetTrigger(string name) => parameters[name] = true;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.GetValueOrDefault(name) is float value ? value : 0f;

        internal override string Show() => parameters.Count == 0 ? null : "animator " + string.Join(" ", parameters.Select(pair =>
            pair.Key + "=" + (pair.Value is float value ? value.ToString("0.00") : pair.Value)));
    }
}
