// A stand-in for the Unity engine, which is not rebuilt: a particle system that keeps its particles.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemRenderMode
    {
        Billboard,
        Mesh
    }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode;
        public bool enableGPUInstancing;
        internal Mesh[] meshes;

        public void SetMeshes(Mesh[] meshes)
        {
            this.meshes = meshes;
        }
    }

    /// <summary>Particles stay where they are emitted: no simulation runs.</summary>
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        List<Particle> particles = new List<Particle>();
        Color startColor = new Color(1, 1, 1);
        float startLifetime = 5;
        float startSpeed = 5;
        int maxParticles = 1000;
        bool emissionEnabled = true;
        bool shapeEnabled = true;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public Color startColor { get => system.startColor; set => system.startColor = value; }
            public float startLifetime { get => system.startLifetime; set => system.startLifetime = value; }
            public float startSpeed { get => system.startSpeed; set => system.startSpeed = value; }
            public int maxParticles { get => system.maxParticles; set => system.maxParticles = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled { get => system.shapeEnabled; set => system.shapeEnabled = value; }
        }

        public struct EmitParams
        {
            public Vector3 position;
        }

        public struct Particle
        {
            public Vector3 position;
            public Color startColor;

            /// <summary>The same colour as startColor.</summary>
            public Color color { get => startColor; set => startColor = value; }
        }

        /// <summary>Adds particles at the given position in the start colour, never past maxParticles.</summary>
        public void Emit(EmitParams emitParams, int count)
        {
            for (int i = 0; i < count && particles.Count < maxParticles; i++)
            {
                // Only position and colour are stored and startLifetime is never applied, so
                // unlike Unity no particle expires before SetParticles replaces the list.
                particles.Add(new Particle { position = emitParams.position, startColor = startColor });
            }
        }

        /// <summary>Copies the live particles in emission order and returns their count.</summary>
        public int GetParticles(Particle[] particles)
        {
            int count = System.Math.Min(particles.Length, this.particles.Count);
            this.particles.CopyTo(0, particles, 0, count);
            return count;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            this.particles = new List<Particle>(new System.ArraySegment<Particle>(particles, 0, size));
        }
    }
}
