// Stand-in for Unity's Animator, AudioSource, AudioMixer, ParticleSystem and VideoPlayer: they record
// their state (playing, clip, volume, state, triggers, bools) and nothing is drawn or heard. The
// Animator fires the animation events that StandIn.Animation gives its clip, as the clip plays.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Nothing is played; calls are only stored. The Animator keeps its own clock, advanced only by
    /// Engine.FrameTick while enabled and never reset, and nextEvent makes each event fire once.
    /// AddEvent keeps times sorted: with times [0.5, 1.0], a new event at 1.0 counts two times at
    /// or below it and goes at index 2, after the older 1.0.
    /// </summary>
    public class Animator : Behaviour
    {
        [SerializeField] internal List<float> m_EventTimes = new List<float>();
        [SerializeField] internal List<string> m_EventFunctions = new List<string>();
        private float playTime;
        private int nextEvent;

        /// <summary>The triggers set, in order; the bools by name; the state last played.</summary>
        internal readonly List<string> triggers = new List<string>();
        internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        internal string playedState;

        public bool isInitialized { get { return gameObject != null && gameObject.activeInHierarchy; } }

        /// <summary>
        /// Layer and normalizedTime are ignored here, while Unity starts the state on that layer at
        /// that time.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { playedState = stateName; }

        public void SetTrigger(string name) { triggers.Add(name); }

        public void SetBool(string name, bool value) { bools[name] = value; }

        private void OnEnable() { Engine.FrameTick += Tick; }

        private void OnDisable() { Engine.FrameTick -= Tick; }

        private void Tick(float dt)
        {
            if (destroyed || !isActiveAndEnabled) return;
            playTime += dt;
            while (nextEvent < m_EventTimes.Count && m_EventTimes[nextEvent] <= playTime)
            {
                string function = m_EventFunctions[nextEvent++];
                foreach (MonoBehaviour m in gameObject.GetComponents<MonoBehaviour>())
                {
                    if (m.GetType().GetMethod(function, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) != null)
                    {
                        Engine.SendMessage(m, function);
                    }
                }
            }
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1;
        [SerializeField] private bool m_Loop;
        private bool playing;

        /// <summary>Every clip PlayOneShot played on this source, in order.</summary>
        internal readonly List<AudioClip> oneShots = new List<AudioClip>();

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }

        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        internal bool isPlaying { get { return playing && m_Clip != null && isActiveAndEnabled; } }

        public void Play() { playing = true; }

        public void Stop() { playing = false; }

        /// <summary>
        /// volumeScale is ignored, unlike Unity, which scales the clip's volume by it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { oneShots.Add(clip); }
    }

    public class ParticleSystem : Component
    {
        internal bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>
        /// Always true and stored for any name, while Unity returns false for a parameter the mixer
        /// does not expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        internal bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        [SerializeField] private string m_Url = "";

        public string url { get { return m_Url; } set { m_Url = value ?? ""; } }
    }
}

namespace StandIn
{
    /// <summary>What a scene's animation clip holds: events that call a method at a time.</summary>
    public static class Animation
    {
        public static void AddEvent(UnityEngine.Animator animator, float time, string function)
        {
            int i = animator.m_EventTimes.Count(t => t <= time);
            animator.m_EventTimes.Insert(i, time);
            animator.m_EventFunctions.Insert(i, function);
        }
    }
}
