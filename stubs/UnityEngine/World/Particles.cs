// Stand-in for the engine's particle system: play state, emitted particles (aged on game time) and settings; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        readonly List<float> deaths = new List<float>(); // when each live particle ends
        float rate = 10f;
        bool emitting = true;
        bool playing = true; // plays on awake

        public int maxParticles { get; set; } = 1000;
        public float startLifetime { get; set; } = 5f;
        /// <summary>
        /// The rate is only stored: unlike Unity, which emits this many particles a second while
        /// playing, particles here come only from Emit.
        /// </summary>
        public float emissionRate { get => rate; set => rate = value; }
        public EmissionModule emission => new EmissionModule(this);
        public bool isPlaying => playing;
        public int particleCount { get { deaths.RemoveAll(t => t <= Time.time); return deaths.Count; } }

        public void Play() { foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.playing = true; }
        public void Stop() { foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.playing = false; }
        public void Clear() { foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.deaths.Clear(); }

        void Add(int count, float lifetime)
        {
            for (int i = 0; i < count && particleCount < maxParticles; i++) deaths.Add(Time.time + lifetime);
        }
        public void Emit(int count) => Add(count, startLifetime);
        /// <summary>
        /// The params are ignored here; Unity applies them.
        /// </summary>
        public void Emit(EmitParams p, int count) => Add(count, startLifetime);
        public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color color) => Add(1, lifetime);

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 rotation3D { get; set; }
        }

        public struct MinMaxCurve
        {
            public float constantMax { get; set; }
        }

        // A view onto the system's emission settings: writing through it changes the system.
        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rate { get => new MinMaxCurve { constantMax = ps.rate }; set => ps.rate = value.constantMax; }
            public bool enabled { get => ps.emitting; set => ps.emitting = value; }
        }
    }
}
