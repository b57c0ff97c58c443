// Stand-in for the Unity engine (UnityEngine): AnimationCurve, Keyframe, LayerMask.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Keys sorted by time; Evaluate interpolates linearly and clamps outside the first/last key.
    /// Serialized by value, as in Unity, so Instantiate copies it.</summary>
    [System.Serializable]
    public sealed class AnimationCurve
    {
        Keyframe[] _keys = new Keyframe[0];
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public Keyframe[] keys
        {
            get => (Keyframe[])_keys.Clone();
            set { _keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone(); System.Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time)); }
        }
        public int length => _keys.Length;
        public float Evaluate(float time)
        {
            int n = _keys.Length;
            if (n == 0) return 0f;
            if (time <= _keys[0].time) return _keys[0].value;
            if (time >= _keys[n - 1].time) return _keys[n - 1].value;
            int i = 1; while (_keys[i].time < time) i++;
            Keyframe a = _keys[i - 1], b = _keys[i];
            float span = b.time - a.time;
            return span <= 0f ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
        }
    }

    public struct LayerMask
    {
        // Unity's built-in layers, OBJECT_LAYER.cs (9-12, 15), and the names src looks up.
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 },
            { "Collider_Body_Red", 9 }, { "Collider_Body_Black", 10 }, { "Weapon_red", 11 }, { "Weapon_Black", 12 },
            { "Ground", 15 }, { "UIBackground", 16 }, { "ToTextureObject", 17 } };
        /// <summary>Index of a named layer, -1 when unknown.</summary>
        public static int NameToLayer(string layerName) => layerName != null && layers.TryGetValue(layerName, out int i) ? i : -1;
    }
}
