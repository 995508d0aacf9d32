// Replaces the third-party SimpleJSON library (its old API with JSONClass): what reading a missing key or index gives.
using System.Text.Json;

namespace SimpleJSON
{
	/// <summary>
	/// Compares equal to null; reading a key or index from it gives another such node.
	/// </summary>
	internal sealed class JSONLazyCreator : JSONNode
	{
		public override JSONNode this[int inIndex]
		{
			get { return new JSONLazyCreator(); }
			set { }
		}

		public override JSONNode this[string inKey]
		{
			get { return new JSONLazyCreator(); }
			set { }
		}

		internal override bool IsNullLike
		{
			get { return true; }
		}

		internal override void Write(Utf8JsonWriter inWriter)
		{
			inWriter.WriteNullValue();
		}
	}
}
