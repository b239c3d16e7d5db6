// Stand-in for UnityEngine.Random (xorshift128, seeded, deterministic) and LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Random
	{
		[Serializable]
		public struct State
		{
			[SerializeField] internal uint s0, s1, s2, s3;
		}

		static State st = Seeded(1);
		public static State state { get { return st; } set { st = value; } }

		public static void InitState(int seed) { st = Seeded(seed); }
		static State Seeded(int seed)
		{
			var s = new State { s0 = (uint)seed };
			s.s1 = s.s0 * 1812433253u + 1u; s.s2 = s.s1 * 1812433253u + 1u; s.s3 = s.s2 * 1812433253u + 1u;
			return s;
		}
		static uint Next()
		{
			uint t = st.s0 ^ (st.s0 << 11);
			st.s0 = st.s1; st.s1 = st.s2; st.s2 = st.s3;
			st.s3 = st.s3 ^ (st.s3 >> 19) ^ t ^ (t >> 8);
			return st.s3;
		}

		// 0..1, both ends included.
		public static float value => (Next() & 0x7FFFFF) / 8388607f;
		// min..max, both ends included.
		public static float Range(float min, float max) => min + (max - min) * value;
		// min..max-1 (max excluded); min when they are equal.
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			long span = (long)max - min;
			return span > 0 ? (int)(min + Next() % span) : (int)(min - Next() % -span);
		}
	}

	// Layer masks; layer names other than Unity's built-in ones get the next free user layer (8..31) on first use.
	[Serializable]
	public struct LayerMask
	{
		[SerializeField] int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask m) => m.m_Mask;
		public static implicit operator LayerMask(int v) => new LayerMask { m_Mask = v };

		static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{ { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 } };
		public static int NameToLayer(string name)
		{
			if (string.IsNullOrEmpty(name)) return -1;
			if (!layers.TryGetValue(name, out var l))
			{
				l = 8 + layers.Count - 5;
				if (l > 31) return -1;
				layers[name] = l;
			}
			return l;
		}
	}
}
