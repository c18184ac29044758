// Stand-in for the game engine (UnityEngine): Random, the engine's static random number source.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Rng = new System.Random();
		static readonly object s_Lock = new object();


		static double Next()
		{
			lock (s_Lock) return s_Rng.NextDouble();
		}

		// Integer range: min inclusive, max exclusive (min when both are equal).
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (min < max)
			{
				lock (s_Lock) return s_Rng.Next(min, max);
			}
			lock (s_Lock) return max + 1 + s_Rng.Next(min - max);
		}

		// Float range: both ends inclusive.
		public static float Range(float min, float max)
		{
			return min + (max - min) * (float)Next();
		}

		public static float value { get { return (float)Next(); } }

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = Next() * 2.0 * Math.PI;
				double r = Math.Sqrt(Next());
				return new Vector2((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)));
			}
		}
	}
}
