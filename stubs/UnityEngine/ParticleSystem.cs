// Stand-in for the Unity engine: ParticleSystem (play state and time; emits no particles).
using System;

namespace UnityEngine
{
    public partial class ParticleSystem : Component
    {
        [SerializeField] float m_duration = 5f, m_simulationSpeed = 1f;
        [SerializeField] bool m_loop = true;
        bool m_playing, m_paused;
        float m_time, m_lastUpdate;

        public partial struct Particle
        {
            public Vector3 position { get; set; }
        }

        public partial struct MainModule
        {
            readonly ParticleSystem m_system;
            internal MainModule(ParticleSystem system) { m_system = system; }
            public float duration { get => m_system.m_duration; set => m_system.m_duration = value; }
            public float simulationSpeed { get => m_system.m_simulationSpeed; set { m_system.Advance(); m_system.m_simulationSpeed = value; } }
            public bool loop { get => m_system.m_loop; set => m_system.m_loop = value; }
        }
        public MainModule main => new MainModule(this);

        // The clock runs from Play at the simulation speed; a system that doesn't loop stops after its duration.
        void Advance()
        {
            if (m_playing && !m_paused) m_time += (Time.time - m_lastUpdate) * m_simulationSpeed;
            m_lastUpdate = Time.time;
            if (m_playing && !m_loop && m_time >= m_duration) { m_time = m_duration; m_playing = false; }
        }
        public float time
        {
            get { Advance(); return m_loop && m_duration > 0f ? m_time % m_duration : m_time; }
            set { Advance(); m_time = value; }
        }
        public bool isPlaying { get { Advance(); return m_playing && !m_paused; } }
        public bool isPaused { get { Advance(); return m_paused; } }
        public bool isStopped { get { Advance(); return !m_playing && !m_paused; } }
        /// <summary>
        /// Always 0 because nothing is emitted, whereas in Unity it counts the live particles.
        /// </summary>
        public int particleCount => 0;

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            Advance();
            if (!m_playing && !m_paused) m_time = 0f;
            m_playing = true; m_paused = false;
            if (withChildren) foreach (var c in Children()) c.Play(false);
        }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren)
        {
            Advance();
            if (m_playing) m_paused = true;
            if (withChildren) foreach (var c in Children()) c.Pause(false);
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            Advance();
            m_playing = false; m_paused = false;
            if (withChildren) foreach (var c in Children()) c.Stop(false);
        }
        public void Simulate(float t) => Simulate(t, true, true);
        public void Simulate(float t, bool withChildren) => Simulate(t, withChildren, true);
        public void Simulate(float t, bool withChildren, bool restart)
        {
            Advance();
            m_time = restart ? t : m_time + t;
            m_playing = false; m_paused = true;
            if (withChildren) foreach (var c in Children()) c.Simulate(t, false, restart);
        }
        /// <summary>
        /// Always returns 0 and leaves the array untouched, and SetParticles discards its input,
        /// whereas Unity copies real particles in both directions.
        /// </summary>
        public int GetParticles(Particle[] particles) => 0;
        public void SetParticles(Particle[] particles, int size) { }

        ParticleSystem[] Children()
        {
            var all = GetComponentsInChildren<ParticleSystem>(true);
            return Array.FindAll(all, p => p != this);
        }
    }

    public partial class ParticleSystemRenderer : Renderer { }
}
