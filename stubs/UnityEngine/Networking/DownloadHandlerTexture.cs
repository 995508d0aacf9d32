// Stands in for the Unity engine: a download handler that makes a Texture2D from the received PNG or JPEG bytes.
namespace UnityEngine.Networking
{
	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		private Texture2D _texture;

		/// <summary>
		/// Every texture here is readable; nothing is uploaded to a graphics device.
		/// </summary>
		public DownloadHandlerTexture(bool inReadable)
		{
		}

		/// <summary>
		/// Made on first use (on the engine loop) from the bytes: width and height come from the image header.
		/// </summary>
		public Texture2D texture
		{
			get
			{
				if (_texture == null && data != null)
				{
					_texture = new Texture2D(2, 2);
					_texture.LoadImage(data);
				}
				return _texture;
			}
		}
	}
}
