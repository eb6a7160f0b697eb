// Part of the stand-in for the Unity engine (a plain replacement, nothing drawn or heard):
// Animator, the legacy Animation, AnimationClip and ParticleSystem. They keep what the game sets; a
// clip plays for its length in game time (0 for a blank clip), so a wait on it ends.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class AnimationClip : Object
    {
        public float length { get; internal set; }
    }

    public partial class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        string playingName;
        float playStart;

        public AnimationClip clip;

        public void AddClip(AnimationClip clip, string newName) => clips[newName] = clip;

        public bool Play() => clip != null && Start(clip.name, clip);
        public bool Play(string animation) => clips.TryGetValue(animation, out var c) && Start(animation, c);

        bool Start(string playName, AnimationClip c)
        {
            clips[playName] = c;
            playingName = playName;
            playStart = Time.time;
            return true;
        }

        public bool IsPlaying(string name) =>
            name == playingName && clips.TryGetValue(name, out var c) && c != null && Time.time - playStart < c.length;
    }

    // Parameters are kept by name; no state machine runs, so triggers stay set.
    public partial class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public float speed { get; set; } = 1f;
        public void SetTrigger(string name) => parameters[name] = true;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
    }

    // No particles exist, so a system is never alive.
    public partial class ParticleSystem : Component
    {
        public float emissionRate { get; set; } = 10f;
        public bool IsAlive(bool withChildren) => false;
        public void Clear() { }
    }
}
