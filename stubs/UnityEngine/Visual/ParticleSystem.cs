// Stand-in for Unity's ParticleSystem (the engine is not rebuilt): play state, emitted counts and module values are kept; nothing is simulated or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, TwoGradients = 3 }
    public enum ParticleSystemTriggerEventType { Enter = 2 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public sealed class ParticleSystem : Component
    {
        // Module values live here; the module structs hold this system and read/write through to it.
        internal float m_Duration = 5f;
        internal bool m_Loop = true;
        internal bool m_Prewarm;
        internal MinMaxCurve m_StartDelay = 0f;
        internal MinMaxCurve m_StartLifetime = 5f;
        internal MinMaxCurve m_StartSize = 1f;
        internal MinMaxGradient m_StartColor = Color.white;
        internal float m_SimulationSpeed = 1f;
        internal int m_MaxParticles = 1000;
        internal MinMaxCurve m_RateOverTime = 10f;
        internal float m_ShapeRadius = 1f;
        internal bool m_CollisionEnabled;
        internal Transform[] m_CollisionPlanes = new Transform[0];
        internal bool m_InheritVelocityEnabled;

        private bool m_Playing;
        private bool m_Paused;
        private float m_PlayStart;
        private float m_PausedElapsed;
        private float[] m_EmitTimes = new float[0];   // one entry per emitted batch, never changed in place
        private int[] m_EmitCounts = new int[0];

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
        public CollisionModule collision { get { return new CollisionModule(this); } }
        public InheritVelocityModule inheritVelocity { get { return new InheritVelocityModule(this); } }

        public uint randomSeed { get; set; }

        private float Elapsed { get { return m_Paused ? m_PausedElapsed : (Time.time - m_PlayStart) * m_SimulationSpeed; } }
        private float Lifetime { get { return Mathf.Max(m_StartLifetime.constantMin, m_StartLifetime.constantMax); } }

        // A non-looping system stops by itself once its duration has run and its last particles have died.
        private void Refresh()
        {
            // Unity ends a non-looping system once its last live particle has died; the stub has
            // no particles and estimates that moment as the largest start delay plus the duration
            // plus the largest start lifetime. For example, delay 0, duration 5 and lifetime 5
            // stop it at Elapsed 10, which is 5 real seconds at simulation speed 2.
            if (m_Playing && !m_Loop && Elapsed >= m_StartDelay.constantMax + m_Duration + Lifetime)
            {
                m_Playing = false;
            }
        }

        public bool isPlaying { get { Refresh(); return m_Playing && !m_Paused; } }

        public bool isPaused { get { return m_Paused; } }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Targets(withChildren))
            {
                system.Refresh();
                if (system.m_Paused)
                {
                    system.m_PlayStart = Time.time - system.m_PausedElapsed / Mathf.Max(system.m_SimulationSpeed, 0.0001f);
                    system.m_Paused = false;
                }
                else if (!system.m_Playing)
                {
                    system.m_PlayStart = Time.time;
                }
                system.m_Playing = true;
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem system in Targets(withChildren))
            {
                system.m_Playing = false;
                system.m_Paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) system.ClearOwn();
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem system in Targets(withChildren))
            {
                system.Refresh();
                if (system.m_Playing && !system.m_Paused)
                {
                    system.m_PausedElapsed = system.Elapsed;
                    system.m_Paused = true;
                }
            }
        }

        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem system in Targets(withChildren)) system.ClearOwn();
        }

        public void Emit(int count)
        {
            // Unity caps emitted particles at maxParticles; this stub keeps every batch without
            // that cap and drops only batches older than the largest start lifetime.
            if (count <= 0) return;
            List<float> times = new List<float>();
            List<int> counts = new List<int>();
            float now = Time.time;
            for (int i = 0; i < m_EmitTimes.Length; i++)
            {
                if ((now - m_EmitTimes[i]) * m_SimulationSpeed < Lifetime)
                {
                    times.Add(m_EmitTimes[i]);
                    counts.Add(m_EmitCounts[i]);
                }
            }
            times.Add(now);
            counts.Add(count);
            m_EmitTimes = times.ToArray();
            m_EmitCounts = counts.ToArray();
        }

        // No particle is simulated, so none is ever inside a trigger.
        public int GetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> particles)
        {
            particles.Clear();
            return 0;
        }

        private void ClearOwn()
        {
            m_EmitTimes = new float[0];
            m_EmitCounts = new int[0];
        }

        private IEnumerable<ParticleSystem> Targets(bool withChildren)
        {
            List<ParticleSystem> systems = new List<ParticleSystem> { this };
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                {
                    if (!ReferenceEquals(child, this)) systems.Add(child);
                }
            }
            return systems;
        }

        /// <summary>
        /// Empty in this stub, unlike Unity's Particle, which carries position, velocity, colour
        /// and other per-particle values.
        /// </summary>
        public struct Particle
        {
        }

        public struct MinMaxCurve
        {
            private ParticleSystemCurveMode m_Mode;
            private float m_CurveMultiplier;
            private float m_ConstantMin;
            private float m_ConstantMax;

            public MinMaxCurve(float constant) : this()
            {
                m_Mode = ParticleSystemCurveMode.Constant;
                m_ConstantMax = constant;
            }

            public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public float curveMultiplier { get { return m_CurveMultiplier; } set { m_CurveMultiplier = value; } }
            public float constantMin { get { return m_ConstantMin; } set { m_ConstantMin = value; } }
            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct MinMaxGradient
        {
            private ParticleSystemGradientMode m_Mode;
            private Gradient m_GradientMin;
            private Gradient m_GradientMax;

            /// <summary>
            /// The colour is discarded here, unlike Unity, which stores it and returns it from the
            /// color property; a startColor set from a Color keeps only the mode.
            /// </summary>
            public MinMaxGradient(Color color) : this()
            {
                m_Mode = ParticleSystemGradientMode.Color;
            }

            public ParticleSystemGradientMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public Gradient gradientMin { get { return m_GradientMin; } set { m_GradientMin = value; } }
            public Gradient gradientMax { get { return m_GradientMax; } set { m_GradientMax = value; } }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal MainModule(ParticleSystem particleSystem)
            {
                m_ParticleSystem = particleSystem;
            }

            public float duration { get { return m_ParticleSystem.m_Duration; } set { m_ParticleSystem.m_Duration = value; } }
            public bool loop { get { return m_ParticleSystem.m_Loop; } set { m_ParticleSystem.m_Loop = value; } }
            public bool prewarm { get { return m_ParticleSystem.m_Prewarm; } set { m_ParticleSystem.m_Prewarm = value; } }
            public MinMaxCurve startDelay { get { return m_ParticleSystem.m_StartDelay; } set { m_ParticleSystem.m_StartDelay = value; } }
            public MinMaxCurve startSize { get { return m_ParticleSystem.m_StartSize; } set { m_ParticleSystem.m_StartSize = value; } }
            public MinMaxGradient startColor { get { return m_ParticleSystem.m_StartColor; } set { m_ParticleSystem.m_StartColor = value; } }
            public float simulationSpeed { get { return m_ParticleSystem.m_SimulationSpeed; } set { m_ParticleSystem.m_SimulationSpeed = value; } }
            public int maxParticles { get { return m_ParticleSystem.m_MaxParticles; } set { m_ParticleSystem.m_MaxParticles = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal EmissionModule(ParticleSystem particleSystem)
            {
                m_ParticleSystem = particleSystem;
            }

            public MinMaxCurve rateOverTime { get { return m_ParticleSystem.m_RateOverTime; } set { m_ParticleSystem.m_RateOverTime = value; } }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal ShapeModule(ParticleSystem particleSystem)
            {
                m_ParticleSystem = particleSystem;
            }

            public float radius { get { return m_ParticleSystem.m_ShapeRadius; } set { m_ParticleSystem.m_ShapeRadius = value; } }
        }

        public struct CollisionModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal CollisionModule(ParticleSystem particleSystem)
            {
                m_ParticleSystem = particleSystem;
            }

            public bool enabled { get { return m_ParticleSystem.m_CollisionEnabled; } set { m_ParticleSystem.m_CollisionEnabled = value; } }

            public void SetPlane(int index, Transform transform)
            {
                Transform[] planes = m_ParticleSystem.m_CollisionPlanes;
                Transform[] copy = new Transform[Mathf.Max(planes.Length, index + 1)];
                planes.CopyTo(copy, 0);
                copy[index] = transform;
                m_ParticleSystem.m_CollisionPlanes = copy;
            }
        }

        public struct InheritVelocityModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal InheritVelocityModule(ParticleSystem particleSystem)
            {
                m_ParticleSystem = particleSystem;
            }

            public bool enabled { get { return m_ParticleSystem.m_InheritVelocityEnabled; } set { m_ParticleSystem.m_InheritVelocityEnabled = value; } }
        }
    }
}
