// Stands in for the Unity engine: one key of an AnimationCurve (time, value and the tangents either side).
namespace UnityEngine
{
	public struct Keyframe
	{
		private float _time;
		private float _value;
		private float _inTangent;
		private float _outTangent;

		public Keyframe(float inTime, float inValue, float inInTangent, float inOutTangent)
		{
			_time = inTime;
			_value = inValue;
			_inTangent = inInTangent;
			_outTangent = inOutTangent;
		}

		public float time
		{
			get { return _time; }
		}

		public float value
		{
			get { return _value; }
			set { _value = value; }
		}

		public float inTangent
		{
			get { return _inTangent; }
		}

		public float outTangent
		{
			get { return _outTangent; }
		}
	}
}
