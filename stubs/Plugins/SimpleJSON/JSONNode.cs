// Replaces the third-party SimpleJSON library (its old API with JSONClass): the node every JSON value is read through.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
	/// <summary>
	/// A missing key or index reads as a node that compares equal to null, whose Value is "" and whose AsInt is 0,
	/// so chains like node["a"]["b"].AsInt need no checks.
	/// </summary>
	public abstract class JSONNode
	{
		private static readonly JsonWriterOptions _writerOptions = new JsonWriterOptions
		{
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
		};

		public virtual JSONNode this[int inIndex]
		{
			get { return null; }
			set { }
		}

		public virtual JSONNode this[string inKey]
		{
			get { return null; }
			set { }
		}

		/// <summary>
		/// The text of a string, number or boolean; "" for objects, arrays and missing nodes.
		/// </summary>
		public virtual string Value
		{
			get { return ""; }
			set { }
		}

		public virtual int Count
		{
			get { return 0; }
		}

		public virtual IEnumerable<JSONNode> Children
		{
			get { yield break; }
		}

		public virtual bool ContainsKey(string inKey)
		{
			return false;
		}

		public virtual void Add(string inKey, JSONNode inItem)
		{
		}

		public virtual void Add(JSONNode inItem)
		{
			Add("", inItem);
		}

		/// <summary>
		/// "12" and 12 both give 12; a fraction is cut to its whole part; anything else gives 0.
		/// </summary>
		public int AsInt
		{
			get
			{
				int result;
				if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
				{
					return result;
				}
				double fraction;
				if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out fraction))
				{
					return (int)fraction;
				}
				return 0;
			}
		}

		public float AsFloat
		{
			get
			{
				float result;
				if (float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
				{
					return result;
				}
				return 0f;
			}
		}

		public JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		public JSONClass AsObject
		{
			get { return this as JSONClass; }
		}

		/// <summary>
		/// True for a node read from a missing key or index and for a JSON null.
		/// </summary>
		internal virtual bool IsNullLike
		{
			get { return false; }
		}

		internal abstract void Write(Utf8JsonWriter inWriter);

		/// <summary>
		/// The node as compact JSON text; numbers and booleans stay unquoted as they were read.
		/// </summary>
		public override string ToString()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, _writerOptions))
				{
					Write(writer);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		internal static void WriteNode(Utf8JsonWriter inWriter, JSONNode inNode)
		{
			if (ReferenceEquals(inNode, null))
			{
				inWriter.WriteNullValue();
			}
			else
			{
				inNode.Write(inWriter);
			}
		}

		public static implicit operator JSONNode(string inValue)
		{
			return inValue == null ? null : new JSONData(inValue);
		}

		public static implicit operator string(JSONNode inNode)
		{
			return inNode == null ? null : inNode.Value;
		}

		public static bool operator ==(JSONNode inA, object inB)
		{
			if (ReferenceEquals(inA, inB))
			{
				return true;
			}
			bool aIsNull = ReferenceEquals(inA, null) || inA.IsNullLike;
			JSONNode nodeB = inB as JSONNode;
			bool bIsNull = ReferenceEquals(inB, null) || (!ReferenceEquals(nodeB, null) && nodeB.IsNullLike);
			return aIsNull && bIsNull;
		}

		public static bool operator !=(JSONNode inA, object inB)
		{
			return !(inA == inB);
		}

		public override bool Equals(object inOther)
		{
			return this == inOther;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
