// Stand-in for the Unity engine (UnityEngine): AudioClip and AudioSource. Nothing is heard; a source keeps its
// settings and its play position, which moves with the unscaled game clock (Time.unscaledTime) times the pitch,
// as engine audio is not slowed by Time.timeScale.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1 }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { name = ""; }

        // Length in seconds (0 for a placeholder made from a sound file that is not decoded).
        public float length { get; internal set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? lengthSamples / (float)frequency : 0f };
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f, m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private float m_SpatialBlend, m_MaxDistance = 500f;
        [SerializeField] private AudioRolloffMode m_RolloffMode = AudioRolloffMode.Logarithmic;

        private bool m_Playing;
        private float m_Time;
        private readonly List<float> m_OneShots = new List<float>();   // seconds left of each one-shot
        private float m_LastTime = float.NaN;
        private int m_StateOwner;   // instance id the play state belongs to: an instantiated copy starts stopped

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Math.Clamp(value, 0f, 1f); }
        public float pitch { get => m_Pitch; set { Sync(); m_Pitch = value; } }
        public bool loop { get => m_Loop; set { Sync(); m_Loop = value; } }
        public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = Math.Clamp(value, 0f, 1f); }
        public float maxDistance { get => m_MaxDistance; set => m_MaxDistance = value; }
        public AudioRolloffMode rolloffMode { get => m_RolloffMode; set => m_RolloffMode = value; }

        // True while the clip plays or a one-shot is still sounding.
        public bool isPlaying { get { Sync(); return m_Playing || m_OneShots.Count > 0; } }

        public void Play()
        {
            Sync();
            if (m_Clip == null) return;
            m_Playing = true; m_Time = 0f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            Sync();
            if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            m_OneShots.Add(clip.length);
        }

        public void Stop() { Sync(); m_Playing = false; m_Time = 0f; m_OneShots.Clear(); }

        private void Sync()
        {
            if (m_StateOwner != GetInstanceID())
            {
                m_StateOwner = GetInstanceID();
                m_Playing = false; m_Time = 0f; m_OneShots.Clear(); m_LastTime = float.NaN;
            }
            float now = Time.unscaledTime;
            float dt = float.IsNaN(m_LastTime) ? 0f : Math.Max(0f, now - m_LastTime) * Math.Abs(m_Pitch);
            m_LastTime = now;
            if (dt <= 0f) return;
            for (int i = m_OneShots.Count - 1; i >= 0; i--)
                if ((m_OneShots[i] -= dt) <= 0f) m_OneShots.RemoveAt(i);
            if (!m_Playing) return;
            m_Time += dt;
            float len = m_Clip != null ? m_Clip.length : 0f;
            if (m_Time < len) return;
            if (m_Loop && len > 0f) m_Time %= len;
            else { m_Playing = false; m_Time = 0f; }
        }
    }
}
