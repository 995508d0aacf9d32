// Replaces the third-party SimpleJSON library (its old API with JSONClass): a JSON array.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONArray : JSONNode, IEnumerable<JSONNode>
	{
		private readonly List<JSONNode> _list = new List<JSONNode>();

		/// <summary>
		/// An index outside the range reads as a missing node; setting one outside the range appends.
		/// </summary>
		public override JSONNode this[int inIndex]
		{
			get
			{
				if (inIndex < 0 || inIndex >= _list.Count)
				{
					return new JSONLazyCreator();
				}
				return _list[inIndex];
			}
			set
			{
				if (inIndex < 0 || inIndex >= _list.Count)
				{
					_list.Add(value);
				}
				else
				{
					_list[inIndex] = value;
				}
			}
		}

		public override JSONNode this[string inKey]
		{
			get { return new JSONLazyCreator(); }
			set { _list.Add(value); }
		}

		public override int Count
		{
			get { return _list.Count; }
		}

		public override IEnumerable<JSONNode> Children
		{
			get { return _list; }
		}

		/// <summary>
		/// Appends the item; an array has no keys, so the key is ignored.
		/// </summary>
		public override void Add(string inKey, JSONNode inItem)
		{
			_list.Add(inItem);
		}

		public IEnumerator<JSONNode> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		internal override void Write(Utf8JsonWriter inWriter)
		{
			inWriter.WriteStartArray();
			foreach (JSONNode item in _list)
			{
				WriteNode(inWriter, item);
			}
			inWriter.WriteEndArray();
		}
	}
}
