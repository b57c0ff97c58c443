// Stand-in for the Unity engine (UnityEngine): Animation, AnimationState, AnimationClip, TrackedReference,
// ParticleSystem.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        public AnimationClip() { }
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }
        public float length { get; }
    }

    public class TrackedReference { }

    [System.Serializable]   // so Instantiate gives a copy its own states
    public sealed class AnimationState : TrackedReference
    {
        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }
        internal AnimationClip clip;
        internal string name;
        internal bool playing;
        public float length => clip != null ? clip.length : 0f;
        public float time { get; set; }
    }

    /// <summary>Holds named clips (added by the host with AddClip, the first one becoming the default);
    /// Play() starts the default clip, whose state time then advances by Time.deltaTime each frame until its length.</summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> _states = new List<AnimationState>();
        string _default;

        /// <summary>Adds (or replaces) the clip under newName; the first clip added is the default one.</summary>
        public void AddClip(AnimationClip clip, string newName)
        {
            _states.RemoveAll(s => s.name == newName);
            _states.Add(new AnimationState(clip, newName));
            if (_default == null) _default = newName;
        }

        public AnimationClip GetClip(string name) => this[name]?.clip;
        public AnimationState this[string name] => _states.Find(s => s.name == name);
        public IEnumerator GetEnumerator() => _states.GetEnumerator();

        public bool Play()
        {
            AnimationState d = _default == null ? null : this[_default];
            if (d == null) return false;
            foreach (var s in _states) s.playing = false;
            d.time = 0f; d.playing = true;
            return true;
        }

        void Update()
        {
            if (!enabled) return;
            foreach (var s in _states)
                if (s.playing) { s.time += Time.deltaTime; if (s.time >= s.length) { s.time = s.length; s.playing = false; } }
        }
    }

    public sealed class ParticleSystem : Component
    {
        public bool enableEmission { get; set; } = true;
        public void Play() { }
        public void Stop() { }
        public void Clear() { }
    }
}
