// Stand-in for UnityEngine's animation (Animation, AnimationState, AnimationClip, Animator) and particles
// (ParticleSystem, ParticleEmitter). Nothing is animated or drawn; play time advances with Time.time so
// that callers waiting on normalizedTime see it move, and particles are kept as plain data.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// Play time read lazily from Time.time: t0 at the moment t0At, moving at speed while running.
	internal struct PlayClock
	{
		float t0, t0At; public float speed; public bool running;
		public float Now => running ? t0 + (Time.time - t0At) * speed : t0;
		public void Set(float t) { t0 = t; t0At = Time.time; }
		public void SetSpeed(float s) { Set(Now); speed = s; }
		public void Run(bool on) { Set(Now); running = on; }
	}

	public class AnimationClip : Object
	{
		// Seconds; clips of the start program's scenes get theirs set, otherwise one second.
		public float length = 1f;
		/// <summary>
		/// SampleAnimation does nothing in this stub, while Unity applies the clip's pose at that
		/// time to the object.
		/// </summary>
		public void SampleAnimation(GameObject go, float time) { }
	}

	public class AnimationState
	{
		internal PlayClock clock = new PlayClock { speed = 1f };
		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float length => clip != null ? clip.length : 1f;
		public float speed { get { return clock.speed; } set { clock.SetSpeed(value); } }
		public float time { get { return clock.Now; } set { clock.Set(value); } }
		public float normalizedTime { get { return length > 0f ? time / length : 1f; } set { time = value * length; } }
	}

	// Legacy animation: a state per clip name; a playing state runs until its time leaves 0..length.
	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		[System.NonSerialized] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				if (name == null) return null;
				if (!states.TryGetValue(name, out var s))
				{
					var c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
					states[name] = s = new AnimationState { clip = c, name = name };
				}
				return s;
			}
		}
		public bool Play() => clip != null && Play(clip.name);
		public bool Play(string name)
		{
			Stop();
			var s = this[name];
			if (s == null) return false;
			s.clock.Set(0f); s.clock.Run(true);
			return true;
		}
		public void Stop() { foreach (var s in states.Values) { s.clock.Run(false); s.clock.Set(0f); } }
		public bool IsPlaying(string name) => states.TryGetValue(name ?? "", out var s) && Running(s);
		public bool isPlaying { get { foreach (var s in states.Values) if (Running(s)) return true; return false; } }
		static bool Running(AnimationState s) { var t = s.time; return s.clock.running && t >= 0f && t <= s.length; }
		public IEnumerator GetEnumerator()
		{
			if (clip != null) { var _ = this[clip.name]; }
			return new List<AnimationState>(states.Values).GetEnumerator();
		}
	}

	public struct AnimatorStateInfo
	{
		internal int hash; internal float norm;
		public int shortNameHash => hash;
		public float normalizedTime => norm;
		/// <summary>
		/// Length is fixed at one second here, while Unity reports the length of the current state.
		/// </summary>
		public float length => 1f;
		public bool IsName(string name) => Animator.StringToHash(name) == hash;
	}

	// Holds parameters; the current state is the one last played, each one second long.
	public class Animator : Behaviour
	{
		[System.NonSerialized] PlayClock clock = new PlayClock { speed = 1f, running = true };
		[System.NonSerialized] int state;
		[System.NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public static int StringToHash(string name) => (int)Crc32.Of(System.Text.Encoding.UTF8.GetBytes(name ?? ""));
		public float speed { get { return clock.speed; } set { clock.SetSpeed(value); } }
		public float playbackTime { get; set; }
		/// <summary>
		/// Parameters are only stored in this stub, while Unity's Animator evaluates transitions
		/// from them.
		/// </summary>
		public void SetBool(string name, bool value) { parameters[name] = value; }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
			Play(StringToHash(stateName), layer, normalizedTime);
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			if (float.IsNegativeInfinity(normalizedTime)) { if (stateNameHash != state) clock.Set(0f); }
			else clock.Set(normalizedTime);
			state = stateNameHash;
		}
		public void PlayInFixedTime(string stateName, int layer, float fixedTime) => Play(StringToHash(stateName), layer, fixedTime);
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { hash = state, norm = clock.Now };
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position, velocity;
			public float remainingLifetime, startSize;
		}
		public struct EmitParams
		{
			internal bool hasPosition; Vector3 pos;
			public Vector3 position { get { return pos; } set { pos = value; hasPosition = true; } }
			public Vector3 velocity { get; set; }
			public Vector3 axisOfRotation { get; set; }
		}
		// A view on the system's emission settings, as in Unity: changing a copy changes the system.
		public struct EmissionModule
		{
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
			public float rateOverTime { get { return ps.rate; } set { ps.rate = value; } }
		}

		bool emissionEnabled = true;
		float rate = 10f;
		[System.NonSerialized] readonly List<Particle> particles = new List<Particle>();
		const float startLifetime = 5f, startSize = 1f;
		public bool isPlaying { get; private set; }
		public EmissionModule emission => new EmissionModule(this);
		public int particleCount => particles.Count;

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { particles.Clear(); }
		public void Emit(int count) => Emit(new EmitParams(), count);
		public void Emit(EmitParams p, int count)
		{
			// Particles added here never move or age in this stub, and emission never spawns any,
			// while Unity simulates both.
			for (int i = 0; i < count; i++)
				particles.Add(new Particle
				{
					position = p.hasPosition ? p.position : transform.position, velocity = p.velocity,
					remainingLifetime = startLifetime, startSize = startSize
				});
		}
		public int GetParticles(Particle[] into)
		{
			int n = System.Math.Min(into.Length, particles.Count);
			particles.CopyTo(0, into, 0, n);
			return n;
		}
		public void SetParticles(Particle[] from, int size)
		{
			particles.Clear();
			for (int i = 0; i < size && i < from.Length; i++) particles.Add(from[i]);
		}
	}

	// Legacy particle emitter: only its switch is kept.
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		/// <summary>
		/// Emit does nothing here, while Unity's legacy emitter spawns particles.
		/// </summary>
		public void Emit() { }
	}
}
