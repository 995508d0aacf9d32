// Replaces the third-party SimpleJSON library (its old API with JSONClass): a string, number, boolean or null value.
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONData : JSONNode
	{
		internal enum Kind
		{
			String,
			Number,
			Boolean,
			Null
		}

		private string _value;
		private Kind _kind;

		public JSONData(string inValue)
		{
			_value = inValue;
			_kind = Kind.String;
		}

		internal JSONData(string inText, Kind inKind)
		{
			_value = inText;
			_kind = inKind;
		}

		/// <summary>
		/// Setting the value makes the node a string.
		/// </summary>
		public override string Value
		{
			get { return _value; }
			set
			{
				_value = value;
				_kind = Kind.String;
			}
		}

		internal override bool IsNullLike
		{
			get { return _kind == Kind.Null; }
		}

		internal override void Write(Utf8JsonWriter inWriter)
		{
			if (_kind == Kind.String && _value != null)
			{
				inWriter.WriteStringValue(_value);
			}
			else if (_kind == Kind.Null || _value == null)
			{
				inWriter.WriteNullValue();
			}
			else
			{
				inWriter.WriteRawValue(_value);
			}
		}
	}
}
