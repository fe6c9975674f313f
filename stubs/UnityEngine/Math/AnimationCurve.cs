// Stand-in for the Unity engine: AnimationCurve, keys joined by cubic Hermite segments.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		[SerializeField]
		Keyframe[] m_Curve;
		[SerializeField]
		WrapMode m_PreInfinity = WrapMode.ClampForever;
		[SerializeField]
		WrapMode m_PostInfinity = WrapMode.ClampForever;

		public AnimationCurve()
		{
			this.m_Curve = new Keyframe[0];
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.m_Curve = AnimationCurve.Sorted(keys);
		}

		static Keyframe[] Sorted(Keyframe[] keys)
		{
			List<Keyframe> list = new List<Keyframe>(keys);
			list.Sort((a, b) => a.time.CompareTo(b.time));
			return list.ToArray();
		}

		// A copy, as in the engine.
		public Keyframe[] keys
		{
			get { return (Keyframe[])this.m_Curve.Clone(); }
		}

		public int length
		{
			get { return this.m_Curve.Length; }
		}

		public Keyframe this[int index]
		{
			get { return this.m_Curve[index]; }
		}

		public WrapMode preWrapMode
		{
			get { return this.m_PreInfinity; }
			set { this.m_PreInfinity = value; }
		}

		public WrapMode postWrapMode
		{
			get { return this.m_PostInfinity; }
			set { this.m_PostInfinity = value; }
		}

		// Inserts in time order and returns the index; -1 when a key already has that time.
		public int AddKey(Keyframe key)
		{
			int index = 0;
			while (index < this.m_Curve.Length && this.m_Curve[index].time < key.time)
			{
				index++;
			}
			if (index < this.m_Curve.Length && this.m_Curve[index].time == key.time)
			{
				return -1;
			}
			List<Keyframe> list = new List<Keyframe>(this.m_Curve);
			list.Insert(index, key);
			this.m_Curve = list.ToArray();
			return index;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			// Equal times give an infinite or NaN tangent and two keys at one time. Unity returns
			// a curve with a single key at the start in that case.
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		public float Evaluate(float time)
		{
			Keyframe[] k = this.m_Curve;
			if (k == null || k.Length == 0)
			{
				return 0f;
			}
			int last = k.Length - 1;
			float start = k[0].time;
			float end = k[last].time;
			if (time < start || time > end)
			{
				WrapMode mode = time < start ? this.m_PreInfinity : this.m_PostInfinity;
				float range = end - start;
				if (mode == WrapMode.Loop && range > 0f)
				{
					time = start + Mathf.Repeat(time - start, range);
				}
				else if (mode == WrapMode.PingPong && range > 0f)
				{
					time = start + Mathf.PingPong(time - start, range);
				}
				else
				{
					return time < start ? k[0].value : k[last].value;
				}
			}
			if (last == 0)
			{
				return k[0].value;
			}
			int i = 0;
			while (i < last - 1 && time >= k[i + 1].time)
			{
				i++;
			}
			return AnimationCurve.Hermite(k[i], k[i + 1], time);
		}

		static float Hermite(Keyframe a, Keyframe b, float time)
		{
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
			{
				return a.value;
			}
			float dt = b.time - a.time;
			if (dt <= 0f)
			{
				return a.value;
			}
			float t = (time - a.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
		}
	}
}
