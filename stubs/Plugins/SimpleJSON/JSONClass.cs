// Replaces the third-party SimpleJSON library (its old API with JSONClass): a JSON object, its keys kept in order.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
	{
		private readonly OrderedDictionary<string, JSONNode> _dict = new OrderedDictionary<string, JSONNode>();

		/// <summary>
		/// The value at that position in key order, or null outside the range.
		/// </summary>
		public override JSONNode this[int inIndex]
		{
			get
			{
				if (inIndex < 0 || inIndex >= _dict.Count)
				{
					return null;
				}
				return _dict.GetAt(inIndex).Value;
			}
			set
			{
				if (inIndex >= 0 && inIndex < _dict.Count)
				{
					_dict.SetAt(inIndex, value);
				}
			}
		}

		public override JSONNode this[string inKey]
		{
			get
			{
				JSONNode node;
				if (_dict.TryGetValue(inKey, out node))
				{
					return node;
				}
				return new JSONLazyCreator();
			}
			set { _dict[inKey] = value; }
		}

		public override int Count
		{
			get { return _dict.Count; }
		}

		public override IEnumerable<JSONNode> Children
		{
			get { return _dict.Values; }
		}

		public override bool ContainsKey(string inKey)
		{
			return _dict.ContainsKey(inKey);
		}

		/// <summary>
		/// Adds or replaces the value under the key.
		/// </summary>
		public override void Add(string inKey, JSONNode inItem)
		{
			_dict[inKey ?? ""] = inItem;
		}

		public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
		{
			return _dict.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		internal override void Write(Utf8JsonWriter inWriter)
		{
			inWriter.WriteStartObject();
			foreach (KeyValuePair<string, JSONNode> pair in _dict)
			{
				inWriter.WritePropertyName(pair.Key);
				WriteNode(inWriter, pair.Value);
			}
			inWriter.WriteEndObject();
		}
	}
}
