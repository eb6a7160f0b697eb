// Part of the stand-in for the Unity engine (a plain replacement, nothing heard): AudioSource,
// AudioClip and AudioListener. A source keeps its settings and plays a clip for the clip's length
// in game time (0 for a blank clip) unless it loops.
namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        AudioClip() { }
        public float length { get; internal set; }
    }

    public partial class AudioListener : Behaviour { }

    public partial class AudioSource : Behaviour
    {
        bool playing;
        float startTime, pausedAt = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public int priority { get; set; } = 128;

        public bool isPlaying => playing && pausedAt < 0f && clip != null && (loop || Time.time - startTime < clip.length);

        public void Play()
        {
            if (pausedAt >= 0f) startTime = Time.time - (pausedAt - startTime);
            else startTime = Time.time;
            pausedAt = -1f;
            playing = true;
        }

        public void Stop() { playing = false; pausedAt = -1f; }
        public void Pause() { if (isPlaying) pausedAt = Time.time; }
    }
}
