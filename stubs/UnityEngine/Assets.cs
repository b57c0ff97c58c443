// Stand-in for the Unity engine (UnityEngine): TextAsset, AudioClip, AudioSource, ScriptableObject.
namespace UnityEngine
{
    public sealed class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text ?? ""; }
        public string text { get; }
    }

    public class ScriptableObject : Object { }

    public sealed class AudioClip : Object
    {
        /// <summary>length in seconds; 0 means unknown (a source then plays it until stopped).</summary>
        public AudioClip(string name, float length = 0f) { this.name = name; this.length = length; }
        public float length { get; }
    }

    /// <summary>isPlaying is true from Play until Stop; a clip with a length that is not looped also ends
    /// once that many seconds (divided by |pitch|) of Time.realtimeSinceStartup have passed.</summary>
    public sealed class AudioSource : Behaviour
    {
        bool _playing; float _startTime;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public void Play() { if (clip == null) return; _playing = true; _startTime = Time.realtimeSinceStartup; }
        public void Stop() => _playing = false;
        public bool isPlaying
        {
            get
            {
                if (!_playing || clip == null) return false;
                if (!loop && clip.length > 0f && pitch != 0f && Time.realtimeSinceStartup - _startTime >= clip.length / System.Math.Abs(pitch)) _playing = false;
                return _playing;
            }
        }
    }
}
