// Stands in for the Unity engine: a curve through keyframes, evaluated with cubic Hermite segments and clamped at both ends.
using System;

namespace UnityEngine
{
	public class AnimationCurve
	{
		private Keyframe[] _keys;

		public AnimationCurve(params Keyframe[] inKeys)
		{
			keys = inKeys;
		}

		/// <summary>
		/// Answers a copy; changes reach the curve only when the array is assigned back, as in Unity.
		/// </summary>
		public Keyframe[] keys
		{
			get { return (Keyframe[])_keys.Clone(); }
			set
			{
				Keyframe[] sorted = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(sorted, (inA, inB) => inA.time.CompareTo(inB.time));
				_keys = sorted;
			}
		}

		public int length
		{
			get { return _keys.Length; }
		}

		public float Evaluate(float inTime)
		{
			if (_keys.Length == 0)
				return 0f;

			Keyframe first = _keys[0];
			Keyframe last = _keys[_keys.Length - 1];
			if (inTime <= first.time)
				return first.value;
			if (inTime >= last.time)
				return last.value;

			int index = 1;
			while (_keys[index].time < inTime)
				index++;

			Keyframe from = _keys[index - 1];
			Keyframe to = _keys[index];
			float span = to.time - from.time;
			if (span <= 0f)
				return to.value;

			// An infinite tangent on either side makes the segment a step that holds the left value.
			if (float.IsInfinity(from.outTangent) || float.IsInfinity(to.inTangent))
				return from.value;

			float t = (inTime - from.time) / span;
			float t2 = t * t;
			float t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * from.value + h10 * span * from.outTangent + h01 * to.value + h11 * span * to.inTangent;
		}
	}
}
