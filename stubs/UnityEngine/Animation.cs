// Stand-in for the Unity engine (UnityEngine): legacy Animation with named clips. Nothing moves; each state's
// clock advances with game time (Time.time), worked out when the Animation or a state is asked.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    public sealed class AnimationClip : Object
    {
        [SerializeField] private float m_Length;
        [SerializeField] private WrapMode m_WrapMode;

        // A clip of the given length in seconds (its curves are not kept: nothing is animated).
        public AnimationClip(float length, string name, WrapMode wrapMode) { m_Length = length; this.name = name; m_WrapMode = wrapMode; }

        public float length => m_Length;
        public WrapMode wrapMode { get => m_WrapMode; set => m_WrapMode = value; }
        public bool isLooping => m_WrapMode == WrapMode.Loop;
    }

    public sealed class AnimationState
    {
        internal readonly Animation m_Owner;
        internal float m_Time, m_Speed = 1f;
        internal bool m_Enabled;

        internal AnimationState(Animation owner, AnimationClip clip, string name, WrapMode wrapMode)
        {
            m_Owner = owner; this.clip = clip; this.name = name; this.wrapMode = wrapMode;
        }

        public string name { get; }
        public AnimationClip clip { get; }
        public float length => clip.length;
        public WrapMode wrapMode { get; set; }

        public float speed { get => m_Speed; set { m_Owner.Sync(); m_Speed = value; } }

        // A clip that plays once stops (and rewinds) when its time passes its length.
        internal void Advance(float dt)
        {
            if (!m_Enabled) return;
            m_Time += dt * m_Speed;
            bool once = wrapMode == WrapMode.Once || wrapMode == WrapMode.Default;
            if (once && (m_Speed >= 0f ? m_Time >= length : m_Time <= 0f)) { m_Enabled = false; m_Time = 0f; }
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        [SerializeField] private AnimationClip[] m_Clips = new AnimationClip[0];
        [SerializeField] private string[] m_ClipNames = new string[0];
        private List<AnimationState> m_States;   // this component's play state, made from the clips (an instantiated copy makes its own)
        private float m_LastTime = float.NaN;

        private List<AnimationState> States
        {
            get
            {
                if (m_States == null || (m_States.Count > 0 && m_States[0].m_Owner != this))
                {
                    m_States = new List<AnimationState>();
                    for (int i = 0; i < m_Clips.Length; i++) m_States.Add(NewState(m_Clips[i], m_ClipNames[i]));
                }
                return m_States;
            }
        }

        private AnimationState NewState(AnimationClip c, string n) => new AnimationState(this, c, n, c.wrapMode);

        // Moves every playing state on by the game time passed since the last look.
        internal void Sync()
        {
            float now = Time.time;
            float dt = float.IsNaN(m_LastTime) ? 0f : Math.Max(0f, now - m_LastTime);
            m_LastTime = now;
            if (dt > 0f) foreach (AnimationState s in States) s.Advance(dt);
        }

        private AnimationState Find(string name) => States.Find(s => s.name == name);

        public AnimationClip GetClip(string name) => Find(name)?.clip;

        // Adds the clip under a name, replacing a clip of that name.
        public void AddClip(AnimationClip clip, string newName)
        {
            Sync();
            int i = Array.IndexOf(m_ClipNames, newName);
            var clips = new List<AnimationClip>(m_Clips);
            var names = new List<string>(m_ClipNames);
            if (i >= 0) { clips[i] = clip; States[i] = NewState(clip, newName); }
            else { clips.Add(clip); names.Add(newName); States.Add(NewState(clip, newName)); }
            m_Clips = clips.ToArray();
            m_ClipNames = names.ToArray();
        }

        public bool IsPlaying(string name) { Sync(); return Find(name)?.m_Enabled ?? false; }

        // Plays the named clip and stops (rewinds) the others; a clip already playing is not rewound.
        public bool Play(string animation)
        {
            Sync();
            AnimationState target = Find(animation);
            if (target == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (AnimationState s in States)
                if (s != target) { s.m_Enabled = false; s.m_Time = 0f; }
            target.m_Enabled = true;
            return true;
        }

        // No blending is shown, so the fade completes at once: the same as Play.
        public void CrossFade(string animation) => Play(animation);

        public void Stop()
        {
            Sync();
            foreach (AnimationState s in States) { s.m_Enabled = false; s.m_Time = 0f; }
        }

        public IEnumerator GetEnumerator() { Sync(); return States.ToArray().GetEnumerator(); }
    }
}
