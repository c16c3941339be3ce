// Unity engine stand-in: legacy Animation with clips by name, per-frame time, wrap modes and AnimationEvents;
// AudioSource and ParticleSystem play state over time; colliders and rigidbodies as plain data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public int intParameter { get; set; }
        public float floatParameter { get; set; }
        public string stringParameter { get; set; }
        internal AnimationEvent Copy() => (AnimationEvent)MemberwiseClone();
    }

    public class Motion : Object { }

    public sealed class AnimationClip : Motion
    {
        List<AnimationEvent> m_events = new List<AnimationEvent>();
        internal float? explicitLength;

        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }

        /// <summary>The set length, else the time of the last event.</summary>
        public float length => explicitLength ?? (m_events.Count == 0 ? 0f : m_events.Max(e => e.time));

        public AnimationEvent[] events
        {
            get => m_events.Select(e => e.Copy()).ToArray();
            set => m_events = value.Select(e => e.Copy()).OrderBy(e => e.time).ToList();
        }

        internal IReadOnlyList<AnimationEvent> EventList => m_events;

        public void AddEvent(AnimationEvent evt)
        {
            m_events.Add(evt.Copy());
            m_events = m_events.OrderBy(e => e.time).ToList();
        }
    }

    public sealed class AnimationState
    {
        internal bool playing;
        internal bool fresh;
        internal float time;
        WrapMode m_wrap;
        bool wrapSet;

        // A state takes its clip's wrap mode when it is created; a later change of the clip's mode does not reach it.
        internal AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; wrapMode = clip.wrapMode; }

        public string name { get; set; }
        public AnimationClip clip { get; }
        public int layer { get; set; }
        public float speed { get; set; } = 1f;
        public float length => clip.length;
        public WrapMode wrapMode { get => wrapSet ? m_wrap : clip.wrapMode; set { m_wrap = value; wrapSet = true; } }
        public float normalizedTime { get => length > 0 ? time / length : 0; set => time = value * length; }

        internal AnimationState Copy() => (AnimationState)MemberwiseClone();
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> states = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public bool isPlaying => states.Any(s => s.playing);

        public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name);

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState old = this[newName];
            if (old != null) states.Remove(old);
            states.Add(new AnimationState(newName, clip));
        }

        public AnimationClip GetClip(string name) => this[name]?.clip;
        public bool IsPlaying(string name) => this[name]?.playing ?? false;

        public bool Play()
        {
            if (clip == null) return false;
            AnimationState s = states.FirstOrDefault(st => st.clip == clip);
            if (s == null) { AddClip(clip, clip.name); s = this[clip.name]; }
            return Play(s.name);
        }

        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState other in states)
                if (other != s && other.layer == s.layer) { other.playing = false; other.time = 0; }
            if (!s.playing) { s.time = 0; s.fresh = true; }
            s.playing = true;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in states) { s.playing = false; s.time = 0; }
        }

        public void Rewind()
        {
            foreach (AnimationState s in states) { s.time = 0; s.fresh = true; }
        }

        public IEnumerator GetEnumerator() => states.ToList().GetEnumerator();

        internal override bool Ticks => true;

        internal override void OnEnabled()
        {
            if (playAutomatically && clip != null && !isPlaying) Play();
        }

        internal override void Tick(float dt)
        {
            foreach (AnimationState s in states.ToList())
            {
                if (!s.playing) continue;
                float from = s.time;
                bool inclusive = s.fresh;
                s.fresh = false;
                float len = s.length;
                s.time += dt * s.speed;
                WrapMode wrap = s.wrapMode;
                // PingPong is handled exactly like Loop here: time runs forward and restarts at 0,
                // unlike Unity, which plays the clip backwards on alternate passes.
                if (wrap == WrapMode.Loop || wrap == WrapMode.PingPong)
                {
                    if (len <= 0) { Fire(s, from, len, inclusive); continue; }
                    while (s.time >= len && s.playing)
                    {
                        Fire(s, from, len, inclusive);
                        s.time -= len;
                        from = 0;
                        inclusive = true;
                    }
                    if (s.playing) Fire(s, from, s.time, inclusive);
                }
                else if (s.time >= len)
                {
                    Fire(s, from, len, inclusive);
                    if (wrap == WrapMode.ClampForever) s.time = len;
                    else if (s.playing) { s.playing = false; s.time = 0; }
                }
                else Fire(s, from, s.time, inclusive);
            }
        }

        void Fire(AnimationState s, float from, float to, bool inclusive)
        {
            foreach (AnimationEvent e in s.clip.EventList.ToList())
            {
                if (!(e.time > from || (inclusive && e.time >= from)) || e.time > to) continue;
                foreach (Component c in gameObject.components.ToList())
                    if (c is MonoBehaviour mb && !mb.destroyed) Messages.Invoke(mb, e.functionName, e, true);
            }
        }

        internal override void CopyEngineState(Component copy, Dictionary<Object, Object> map)
        {
            base.CopyEngineState(copy, map);
            var a = (Animation)copy;
            a.clip = clip;
            a.playAutomatically = playAutomatically;
            a.states = states.Select(s => s.Copy()).ToList();
        }
    }

    public sealed class AudioClip : Object
    {
        internal float clipLength;
        public float length => clipLength;
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing;
        float played;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying => playing;

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            played = 0;
        }

        public void Stop() => playing = false;

        internal override bool Ticks => true;
        internal override void OnActivated(bool first)
        {
            if (playOnAwake && clip != null) Play();
        }
        internal override void OnDisabled() => playing = false;

        /// <summary>
        /// Only elapsed playback time is tracked here; no sound is produced and volume has no
        /// effect, unlike Unity's AudioSource.
        /// </summary>
        internal override void Tick(float dt)
        {
            if (!playing || clip == null) return;
            played += dt * Math.Abs(pitch);
            if (played >= clip.length && !loop) playing = false;
        }

        internal override void CopyEngineState(Component copy, Dictionary<Object, Object> map)
        {
            base.CopyEngineState(copy, map);
            var a = (AudioSource)copy;
            a.clip = clip; a.loop = loop; a.pitch = pitch; a.volume = volume; a.playOnAwake = playOnAwake;
        }
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        bool playing;
        public bool isPlaying => playing;
        /// <summary>Particles emitted since the system was created.</summary>
        public int particleCount { get; private set; }
        /// <summary>
        /// Play and Stop only set the flag; unlike Unity, where a playing system emits through its
        /// emission settings, particleCount here changes only through Emit.
        /// </summary>
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public void Emit(int count) => particleCount += count;
        internal override void CopyEngineState(Component copy, Dictionary<Object, Object> map) =>
            ((ParticleSystem)copy).playing = playing;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        internal override void CopyEngineState(Component copy, Dictionary<Object, Object> map) => ((Collider)copy).enabled = enabled;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override void CopyEngineState(Component copy, Dictionary<Object, Object> map)
        {
            base.CopyEngineState(copy, map);
            ((BoxCollider)copy).center = center;
            ((BoxCollider)copy).size = size;
        }
    }

    public sealed class MeshCollider : Collider { }

    public sealed class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;
    }
}
