// Stand-in for Unity's legacy Animation: named clips played over time, AnimationEvents sent at their time; curves are not sampled.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public sealed class AnimationEvent
    {
        public string functionName = "";
        public float time;
        public float floatParameter;
        public int intParameter;
        public string stringParameter = "";
        public Object objectReferenceParameter;
    }

    public sealed class AnimationClip : Object
    {
        readonly List<AnimationEvent> clipEvents = new List<AnimationEvent>();
        readonly List<AnimationCurve> curves = new List<AnimationCurve>();
        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationEvent[] events => clipEvents.ToArray();
        public float length => clipEvents.Select(e => e.time).Concat(curves.Where(c => c.length > 0).Select(c => c.keys[c.length - 1].time)).DefaultIfEmpty(0f).Max();

        public void AddEvent(AnimationEvent evt)
        {
            clipEvents.Add(evt);
            clipEvents.Sort((a, b) => a.time.CompareTo(b.time));
        }
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) => curves.Add(curve);
    }

    public sealed class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        [SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
        [SerializeField] List<string> clipNames = new List<string>();
        [NonSerialized] State current;

        sealed class State
        {
            public AnimationClip clip;
            public string name;
            public float time;
            public WrapMode wrapMode;
            public bool begun;
        }

        public bool isPlaying => current != null;
        public bool IsPlaying(string name) => current != null && current.name == name;
        public AnimationClip GetClip(string name) { int i = clipNames.IndexOf(name); return i < 0 ? null : clips[i]; }

        public void AddClip(AnimationClip clip, string newName)
        {
            int i = clipNames.IndexOf(newName);
            if (i >= 0) clips[i] = clip;
            else { clips.Add(clip); clipNames.Add(newName); }
            if (this.clip == null) this.clip = clip;
        }

        public bool Play()
        {
            if (clip == null) return false;
            int i = clips.IndexOf(clip);
            return Play(i >= 0 ? clipNames[i] : clip.name);
        }
        public bool Play(string animation)
        {
            var c = GetClip(animation) ?? (clip != null && clip.name == animation ? clip : null);
            if (c == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            if (!gameObject.activeInHierarchy || !enabled) return false;
            if (IsPlaying(animation)) return true;
            current = new State { clip = c, name = animation, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode };
            return true;
        }
        public void Stop() => current = null;

        internal override void EngineEnable() { if (playAutomatically && clip != null) Play(); }
        internal override void EngineDisable() => current = null;

        internal void Step(float dt)
        {
            if (current == null || destroyed || !enabledCalled) return;
            var s = current;
            float len = s.clip.length, from = s.begun ? s.time : -1f, to = s.time + dt;
            s.begun = true;
            s.time = to;
            // PingPong wraps forward like Loop here, whereas Unity plays every second pass
            // backwards.
            bool loop = s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong;
            if (loop && len > 0 && to >= len)
            {
                Fire(from, len);
                s.time = to % len;
                if (current == s) Fire(-1f, s.time);
                return;
            }
            Fire(from, Math.Min(to, len));
            if (current == s && !loop && to >= len && s.wrapMode != WrapMode.ClampForever) current = null;
        }

        void Fire(float after, float upTo)
        {
            var s = current;
            foreach (var e in s.clip.events)
            {
                if (e.time <= after || e.time > upTo) continue;
                if (!EngineHost.Send(gameObject, e.functionName, e, true))
                    Debug.LogWarning("AnimationEvent '" + e.functionName + "' on animation '" + s.name + "' has no receiver!");
                if (current != s || destroyed) return;
            }
        }
    }
}
