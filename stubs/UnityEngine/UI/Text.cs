// Stands in for the Unity engine's UI: a text label; its size is estimated, nothing is drawn.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		// A glyph is taken as about half as wide as the font size.
		private const float GlyphWidthPerFontSize = 0.5f;

		[SerializeField]
		protected string m_Text = string.Empty;

		[SerializeField]
		private int m_FontSize = 14;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		/// <summary>
		/// The width the longest line needs, estimated from its character count and the font size.
		/// </summary>
		public virtual float preferredWidth
		{
			get
			{
				int longestLine = 0;
				foreach (string line in m_Text.Split('\n'))
				{
					longestLine = Mathf.Max(longestLine, line.Length);
				}
				return longestLine * m_FontSize * GlyphWidthPerFontSize;
			}
		}
	}
}
