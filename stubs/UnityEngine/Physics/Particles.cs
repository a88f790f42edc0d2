// Stand-in for Unity 4's legacy particles (ParticleEmitter, Particle, ParticleAnimator, WorldParticleCollider) and ParticleSystem (engine not available here): particles emitted, moved, aged and killed each frame, with OnParticleCollision; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Particle
    {
        public Vector3 position;
        public Vector3 velocity;
        public float energy;
        public float startEnergy;
        public float size;
        public float rotation;
        public float angularVelocity;
        public Color color;
    }

    public class ParticleEmitter : Component
    {
        public bool enabled { get; set; } = true;
        public bool emit { get; set; } = true;
        public float minSize { get; set; } = 0.1f;
        public float maxSize { get; set; } = 0.1f;
        public float minEnergy { get; set; } = 3f;
        public float maxEnergy { get; set; } = 3f;
        public float minEmission { get; set; } = 50f;
        public float maxEmission { get; set; } = 50f;
        public Vector3 worldVelocity { get; set; } = Vector3.zero;
        public Vector3 localVelocity { get; set; } = Vector3.zero;
        public Vector3 rndVelocity { get; set; } = Vector3.zero;
        public bool useWorldSpace { get; set; } = true;

        List<Particle> m_Particles = new List<Particle>();
        float m_EmitDebt;
        System.Random m_Rng;

        public Particle[] particles
        {
            get => m_Particles.ToArray();
            set => m_Particles = value != null ? new List<Particle>(value) : new List<Particle>();
        }

        public int particleCount => m_Particles.Count;

        public void ClearParticles() => m_Particles.Clear();

        /// <summary>
        /// Seeded with 1 on first use, so each emitter repeats the same random sequence on every
        /// run, unlike Unity, whose emission varies from run to run.
        /// </summary>
        float Rand(float a, float b) { m_Rng ??= new System.Random(1); return a + (float)m_Rng.NextDouble() * (b - a); }

        public void Emit(int count)
        {
            Vector3 wv = worldVelocity, lv = localVelocity;
            Vector3 baseVel = useWorldSpace ? wv + transform.TransformDirection(lv) : transform.InverseTransformDirection(wv) + lv;
            Vector3 at = useWorldSpace ? transform.position : Vector3.zero;
            for (int i = 0; i < count; i++)
            {
                Vector3 r = rndVelocity;
                Vector3 vel = baseVel + new Vector3(Rand(-r.x, r.x), Rand(-r.y, r.y), Rand(-r.z, r.z));
                float e = Rand(minEnergy, maxEnergy);
                Add(new Particle { position = at, velocity = vel, size = Rand(minSize, maxSize), energy = e, startEnergy = e, color = Color.white });
            }
        }

        public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color)
            => Emit(pos, velocity, size, energy, color, 0f, 0f);

        public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color, float rotation, float angularVelocity)
            => Add(new Particle { position = pos, velocity = velocity, size = size, energy = energy, startEnergy = energy, color = color, rotation = rotation, angularVelocity = angularVelocity });

        void Add(Particle p) { m_Particles.Add(p); }

        // Advances this emitter by t seconds.
        public void Simulate(float t)
        {
            var hits = new List<(GameObject target, GameObject emitter)>();
            Step(t, hits);
            Deliver(hits);
        }

        // Called by the frame loop each frame after Update and coroutines.
        internal static void StepAll(float dt)
        {
            var hits = new List<(GameObject target, GameObject emitter)>();
            foreach (ParticleEmitter e in Host.SceneComponents<ParticleEmitter>().ToArray())
                if (e != null && e.enabled) e.Step(dt, hits);
            Deliver(hits);
        }

        // OnParticleCollision goes to the collider's object (with the emitter's object) and to the emitter's object (with the collider's).
        static void Deliver(List<(GameObject target, GameObject emitter)> hits)
        {
            foreach (var h in hits)
            {
                if (h.target != null && h.emitter != null) Host.Send(h.target, "OnParticleCollision", h.emitter);
                if (h.target != null && h.emitter != null) Host.Send(h.emitter, "OnParticleCollision", h.target);
            }
        }

        internal void Step(float dt, List<(GameObject target, GameObject emitter)> hits)
        {
            WorldParticleCollider wpc = GetComponent(typeof(WorldParticleCollider)) as WorldParticleCollider;
            List<Collider> targets = wpc != null ? Physics.Active(wpc.collidesWith) : null;
            ParticleAnimator anim = GetComponent(typeof(ParticleAnimator)) as ParticleAnimator;
            Transform tr = transform;
            var alive = new List<Particle>(m_Particles.Count);
            foreach (Particle q in m_Particles)
            {
                Particle p = q;
                p.energy -= dt;
                if (p.energy <= 0f) continue;
                Vector3 from = p.position;
                p.position += p.velocity * dt;
                p.rotation += p.angularVelocity * dt;
                if (targets != null && targets.Count > 0 && p.velocity != Vector3.zero)
                {
                    Vector3 a = useWorldSpace ? from : tr.TransformPoint(from), b = useWorldSpace ? p.position : tr.TransformPoint(p.position);
                    Collider hit = FirstHit(targets, a, b);
                    if (hit != null)
                    {
                        if (wpc.sendCollisionMessage) hits.Add((hit.gameObject, gameObject));
                        // A particle that hits is removed here, whereas Unity's
                        // WorldParticleCollider bounces it by bounceFactor and kills it only below
                        // minKillVelocity, and neither setting exists in this stub.
                        continue;
                    }
                }
                // Only colour is animated, whereas Unity's ParticleAnimator also applies sizeGrow,
                // force, damping and autodestruct, none of which exists here.
                if (anim != null) p.color = anim.ColorAt(p);
                alive.Add(p);
            }
            m_Particles = alive;

            if (emit)
            {
                m_EmitDebt += Rand(minEmission, maxEmission) * dt;
                int count = (int)m_EmitDebt;
                m_EmitDebt -= count;
                if (count > 0) Emit(count);
            }
        }

        static Collider FirstHit(List<Collider> targets, Vector3 a, Vector3 b)
        {
            Vector3 seg = b - a;
            float len = seg.magnitude;
            if (len < 1e-9f) return null;
            Vector3 d = seg / len;
            Collider best = null;
            float bestT = len;
            foreach (Collider c in targets)
            {
                if (c == null || !c.GetShape(out Shape s)) continue;
                if (Shape.RayShape(s, a, d, bestT, 0f, out float t, out _) && (best == null || t < bestT)) { best = c; bestT = t; }
            }
            return best;
        }
    }

    public class ParticleAnimator : Component
    {
        public Color[] colorAnimation { get; set; } = { Color.white, Color.white, Color.white, Color.white, Color.white };

        // Colour over the particle's life, spread evenly over the colorAnimation keys.
        internal Color ColorAt(Particle p)
        {
            Color[] keys = colorAnimation;
            if (keys == null || keys.Length == 0) return p.color;
            float life = p.startEnergy > 0f ? Math.Clamp(1f - p.energy / p.startEnergy, 0f, 1f) : 0f;
            float x = life * (keys.Length - 1);
            int i = Math.Min((int)x, keys.Length - 1), j = Math.Min(i + 1, keys.Length - 1);
            return Color.Lerp(keys[i], keys[j], x - i);
        }
    }

    // Unity's WorldParticleCollider: lets the emitter on this object collide its particles with the world.
    public class WorldParticleCollider : Component
    {
        public LayerMask collidesWith = -1;
        public bool sendCollisionMessage;
    }

    public class ParticleSystem : Component
    {
        int m_State; // 0 = not started (playing when playOnAwake), 1 = playing, 2 = paused, 3 = stopped

        /// <summary>
        /// Play and Stop only set the state, on child systems too, and unlike Unity's
        /// ParticleSystem nothing is ever emitted or simulated.
        /// </summary>
        public void Play(bool withChildren = true) { m_State = 1; ForChildren(withChildren, s => s.Play(false)); }
        public void Stop(bool withChildren = true) { m_State = 3; ForChildren(withChildren, s => s.Stop(false)); }

        void ForChildren(bool withChildren, Action<ParticleSystem> act)
        {
            if (!withChildren) return;
            foreach (Component c in GetComponentsInChildren(typeof(ParticleSystem)))
                if (c is ParticleSystem s && s != this) act(s);
        }
    }
}
