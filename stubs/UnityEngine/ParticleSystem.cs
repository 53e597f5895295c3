// Stand-in for UnityEngine's ParticleSystem (not the real engine): settings and emitted particles are kept, nothing simulates.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
	public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
	public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public ParticleSystemCurveMode mode;
			public float constantMin, constantMax;
			public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; }
			public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
			public float constant { get => constantMax; set => constantMin = constantMax = value; }
			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
		}

		public struct MinMaxGradient
		{
			public ParticleSystemGradientMode mode;
			public Color colorMin, colorMax;
			public MinMaxGradient(Color color) { mode = ParticleSystemGradientMode.Color; colorMin = colorMax = color; }
			public MinMaxGradient(Color min, Color max) { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
			public Color color { get => colorMax; set => colorMin = colorMax = value; }
			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
		}

		public struct Burst
		{
			public MinMaxCurve count;
			public Burst(float time, short count) : this(time, count, count) { }
			public Burst(float time, short min, short max) { count = new MinMaxCurve(min, max); }
			public short minCount { get => (short)count.constantMin; set => count.constantMin = value; }
			public short maxCount { get => (short)count.constantMax; set => count.constantMax = value; }
		}

		public struct Particle
		{
			public Vector3 position, velocity;
			public float remainingLifetime, startLifetime, startSize;
			public Color32 startColor;
		}

		public struct EmitParams
		{
			Vector3? _position, _velocity;
			float? _startLifetime, _startSize;
			Color32? _startColor;
			public Vector3 position { get => _position ?? Vector3.zero; set => _position = value; }
			public Vector3 velocity { get => _velocity ?? Vector3.zero; set => _velocity = value; }
			public float startLifetime { get => _startLifetime ?? 0f; set => _startLifetime = value; }
			public float startSize { get => _startSize ?? 0f; set => _startSize = value; }
			public Color32 startColor { get => _startColor ?? new Color32(255, 255, 255, 255); set => _startColor = value; }
			internal Particle Apply(Particle p)
			{
				if (_position.HasValue) p.position = _position.Value;
				if (_velocity.HasValue) p.velocity = _velocity.Value;
				if (_startLifetime.HasValue) p.startLifetime = p.remainingLifetime = _startLifetime.Value;
				if (_startSize.HasValue) p.startSize = _startSize.Value;
				if (_startColor.HasValue) p.startColor = _startColor.Value;
				return p;
			}
		}

		// Module views write straight through to their system, as in Unity.
		public struct MainModule
		{
			readonly ParticleSystem _ps;
			internal MainModule(ParticleSystem ps) { _ps = ps; }
			public MinMaxGradient startColor { get => _ps._startColor; set => _ps._startColor = value; }
			public MinMaxCurve startLifetime { get => _ps._startLifetime; set => _ps._startLifetime = value; }
			public MinMaxCurve startSize { get => _ps._startSize; set => _ps._startSize = value; }
			public int maxParticles { get => _ps._maxParticles; set => _ps._maxParticles = value; }
			public float simulationSpeed { get => _ps._simulationSpeed; set => _ps._simulationSpeed = value; }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem _ps;
			internal EmissionModule(ParticleSystem ps) { _ps = ps; }
			public bool enabled { get => _ps._emissionEnabled; set => _ps._emissionEnabled = value; }
			public int burstCount { get => _ps.bursts.Count; set { while (_ps.bursts.Count > value) _ps.bursts.RemoveAt(_ps.bursts.Count - 1); while (_ps.bursts.Count < value) _ps.bursts.Add(new Burst(0f, 30)); } }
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
		MinMaxCurve _startLifetime = 5f, _startSize = 1f;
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
		public bool isEmitting => _playing && _emissionEnabled;
		public int particleCount => _particles.Count;

		IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
		public void Play(bool withChildren = true) { foreach (var ps in Systems(withChildren)) ps._playing = true; }
		public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
		{
			foreach (var ps in Systems(withChildren))
			{
				ps._playing = false;
				if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps._particles.Clear();
			}
		}
		public void Clear(bool withChildren = true) { foreach (var ps in Systems(withChildren)) ps._particles.Clear(); }

		Particle NewParticle() => new Particle
		{
			position = transform.position,
			startLifetime = _startLifetime.constant,
			remainingLifetime = _startLifetime.constant,
			startSize = _startSize.constant,
			startColor = _startColor.color,
		};
		public void Emit(int count) { for (int i = 0; i < count && _particles.Count < _maxParticles; i++) _particles.Add(NewParticle()); }
		public void Emit(EmitParams emitParams, int count) { for (int i = 0; i < count && _particles.Count < _maxParticles; i++) _particles.Add(emitParams.Apply(NewParticle())); }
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
