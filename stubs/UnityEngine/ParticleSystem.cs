// Stand-in for UnityEngine's ParticleSystem (not the real engine): settings and emitted particles are kept, nothing simulates.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct MinMaxGradient
		{
			public Color colorMin, colorMax;
			public MinMaxGradient(Color color) { colorMin = colorMax = color; }
			public MinMaxGradient(Color min, Color max) { colorMin = min; colorMax = max; }
			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
		}

		public struct Burst
		{
			public short minCount, maxCount;
			/// <summary>
			/// The time argument is dropped, unlike Unity's Burst, which keeps it, so a burst here
			/// carries only its counts.
			/// </summary>
			public Burst(float time, short min, short max) { minCount = min; maxCount = max; }
		}

		public struct Particle
		{
			public Vector3 position, velocity;
			public float remainingLifetime, startLifetime;
		}

		public struct EmitParams
		{
			Vector3? _position, _velocity;
			public Vector3 position { get => _position ?? Vector3.zero; set => _position = value; }
			public Vector3 velocity { get => _velocity ?? Vector3.zero; set => _velocity = value; }
			internal Particle Apply(Particle p)
			{
				if (_position.HasValue) p.position = _position.Value;
				if (_velocity.HasValue) p.velocity = _velocity.Value;
				return p;
			}
		}

		// Module views write straight through to their system, as in Unity.
		public struct MainModule
		{
			readonly ParticleSystem _ps;
			internal MainModule(ParticleSystem ps) { _ps = ps; }
			public MinMaxGradient startColor { get => _ps._startColor; set => _ps._startColor = value; }
			public int maxParticles { get => _ps._maxParticles; set => _ps._maxParticles = value; }
			public float simulationSpeed { get => _ps._simulationSpeed; set => _ps._simulationSpeed = value; }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem _ps;
			internal EmissionModule(ParticleSystem ps) { _ps = ps; }
			public bool enabled { get => _ps._emissionEnabled; set => _ps._emissionEnabled = value; }
			public int burstCount => _ps.bursts.Count;
			public int GetBursts(Burst[] bursts) { int n = Math.Min(bursts.Length, _ps.bursts.Count); _ps.bursts.CopyTo(0, bursts, 0, n); return n; }
		}

		public struct ForceOverLifetimeModule
		{
			readonly ParticleSystem _ps;
			internal ForceOverLifetimeModule(ParticleSystem ps) { _ps = ps; }
			public bool enabled { get => _ps._forceOverLifetime; set => _ps._forceOverLifetime = value; }
		}

		public struct SizeOverLifetimeModule
		{
			readonly ParticleSystem _ps;
			internal SizeOverLifetimeModule(ParticleSystem ps) { _ps = ps; }
			public bool enabled { get => _ps._sizeOverLifetime; set => _ps._sizeOverLifetime = value; }
		}

		MinMaxGradient _startColor = new MinMaxGradient(Color.white);
		const float StartLifetime = 5f;
		int _maxParticles = 1000;
		float _simulationSpeed = 1f;
		bool _emissionEnabled = true, _forceOverLifetime, _sizeOverLifetime;
		// The bursts set on the emission module (filled by the test or prefab that builds the system).
		public List<Burst> bursts = new List<Burst>();
		[NonSerialized] List<Particle> _particles = new List<Particle>();
		bool _playing;

		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);
		public ForceOverLifetimeModule forceOverLifetime => new ForceOverLifetimeModule(this);
		public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(this);
		public bool isPlaying => _playing;

		// Play and Stop reach the child systems too, as in Unity.
		public void Play() { foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) ps._playing = true; }
		public void Stop() { foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) ps._playing = false; }

		public void Emit(int count) => Emit(new EmitParams(), count);
		public void Emit(EmitParams emitParams, int count)
		{
			for (int i = 0; i < count && _particles.Count < _maxParticles; i++)
				_particles.Add(emitParams.Apply(new Particle { position = transform.position, startLifetime = StartLifetime, remainingLifetime = StartLifetime }));
		}
		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, _particles.Count);
			_particles.CopyTo(0, particles, 0, n);
			return n;
		}
		public void SetParticles(Particle[] particles, int size)
		{
			_particles.Clear();
			for (int i = 0; i < size && i < particles.Length; i++) _particles.Add(particles[i]);
		}
	}
}
