// Stand-in of the Unity engine: Random (System.Random underneath; the values differ from Unity's).
namespace UnityEngine
{
	public sealed class Random
	{
		static int s_Seed;
		static System.Random s_Rng = new System.Random(0);

		static Random() { EngineLoop.ResetAll += () => seed = 0; }

		public static int seed
		{
			get { return s_Seed; }
			set { s_Seed = value; s_Rng = new System.Random(value); }
		}

		public static float value { get { return (float)s_Rng.NextDouble(); } }

		// Both ends included.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// max excluded.
		public static int Range(int min, int max)
		{
			return min < max ? s_Rng.Next(min, max) : min > max ? s_Rng.Next(max + 1, min + 1) : min;
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f), a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
			}
		}
	}
}
