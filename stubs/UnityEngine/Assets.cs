// Stands in for the Unity engine: blank assets (textures, sprites, materials, shaders); no pixels are kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int Width;
		internal int Height;

		internal Texture()
		{
		}

		public virtual int width
		{
			get { return Width; }
		}

		public virtual int height
		{
			get { return Height; }
		}
	}

	public sealed class Texture2D : Texture
	{
		private const int InvalidImageSize = 8;

		public Texture2D(int width, int height)
		{
			Width = width;
			Height = height;
		}

		/// <summary>Takes the size from the PNG or JPEG header; other data gives Unity's small 8x8 texture and false.</summary>
		public bool LoadImage(byte[] data)
		{
			int imageWidth;
			int imageHeight;
			if (data != null && (ReadPngSize(data, out imageWidth, out imageHeight) || ReadJpegSize(data, out imageWidth, out imageHeight)))
			{
				Width = imageWidth;
				Height = imageHeight;
				return true;
			}
			Width = InvalidImageSize;
			Height = InvalidImageSize;
			return false;
		}

		private static bool ReadPngSize(byte[] inData, out int outWidth, out int outHeight)
		{
			outWidth = 0;
			outHeight = 0;
			byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (inData.Length < 24)
			{
				return false;
			}
			for (int i = 0; i < signature.Length; i++)
			{
				if (inData[i] != signature[i])
				{
					return false;
				}
			}
			// The first chunk is IHDR: length, type, then width and height, big-endian.
			if (inData[12] != 'I' || inData[13] != 'H' || inData[14] != 'D' || inData[15] != 'R')
			{
				return false;
			}
			outWidth = ReadBigEndian(inData, 16, 4);
			outHeight = ReadBigEndian(inData, 20, 4);
			return outWidth > 0 && outHeight > 0;
		}

		private static bool ReadJpegSize(byte[] inData, out int outWidth, out int outHeight)
		{
			outWidth = 0;
			outHeight = 0;
			if (inData.Length < 4 || inData[0] != 0xFF || inData[1] != 0xD8)
			{
				return false;
			}
			int position = 2;
			while (position + 3 < inData.Length)
			{
				if (inData[position] != 0xFF)
				{
					return false;
				}
				byte marker = inData[position + 1];
				if (marker == 0xFF)
				{
					position++;
					continue;
				}
				if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD8))
				{
					position += 2;
					continue;
				}
				int length = ReadBigEndian(inData, position + 2, 2);
				// A start-of-frame segment (C0-CF but C4, C8, CC) holds precision, height, width.
				bool isStartOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
				if (isStartOfFrame)
				{
					if (position + 9 > inData.Length)
					{
						return false;
					}
					outHeight = ReadBigEndian(inData, position + 5, 2);
					outWidth = ReadBigEndian(inData, position + 7, 2);
					return outWidth > 0 && outHeight > 0;
				}
				if (marker == 0xD9 || marker == 0xDA || length < 2)
				{
					return false;
				}
				position += 2 + length;
			}
			return false;
		}

		private static int ReadBigEndian(byte[] inData, int inOffset, int inCount)
		{
			int value = 0;
			for (int i = 0; i < inCount; i++)
			{
				value = (value << 8) | inData[inOffset + i];
			}
			return value;
		}
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		R16 = 9,
		DXT1 = 10,
		DXT5 = 12,
		RGBA4444 = 13,
		BGRA32 = 14,
		RHalf = 15,
		RGHalf = 16,
		RGBAHalf = 17,
		RFloat = 18,
		RGFloat = 19,
		RGBAFloat = 20,
		YUY2 = 21,
		DXT1Crunched = 28,
		DXT5Crunched = 29,
		PVRTC_RGB2 = 30,
		PVRTC_RGBA2 = 31,
		PVRTC_RGB4 = 32,
		PVRTC_RGBA4 = 33,
		ETC_RGB4 = 34,
		ATC_RGB4 = 35,
		ATC_RGBA8 = 36,
		EAC_R = 41,
		EAC_R_SIGNED = 42,
		EAC_RG = 43,
		EAC_RG_SIGNED = 44,
		ETC2_RGB = 45,
		ETC2_RGBA1 = 46,
		ETC2_RGBA8 = 47,
		ASTC_RGB_4x4 = 48,
		ASTC_RGB_5x5 = 49,
		ASTC_RGB_6x6 = 50,
		ASTC_RGB_8x8 = 51,
		ASTC_RGB_10x10 = 52,
		ASTC_RGB_12x12 = 53,
		ASTC_RGBA_4x4 = 54,
		ASTC_RGBA_5x5 = 55,
		ASTC_RGBA_6x6 = 56,
		ASTC_RGBA_8x8 = 57,
		ASTC_RGBA_10x10 = 58,
		ASTC_RGBA_12x12 = 59,
		ETC_RGB4_3DS = 60,
		ETC_RGBA8_3DS = 61
	}

	public sealed class Sprite : Object
	{
		private Texture2D _texture;
		private Rect _rect;

		private Sprite()
		{
		}

		public Texture2D texture
		{
			get { return _texture; }
		}

		public Rect rect
		{
			get { return _rect; }
		}

		/// <summary>A sprite showing the rectangle of the texture; nothing is drawn, so the pivot is not kept.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite sprite = new Sprite();
			sprite._texture = texture;
			sprite._rect = rect;
			return sprite;
		}
	}

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, int> _propertyIds = new Dictionary<string, int>();

		private Shader()
		{
		}

		/// <summary>The same name always gives the same id.</summary>
		public static int PropertyToID(string name)
		{
			lock (_propertyIds)
			{
				int id;
				if (!_propertyIds.TryGetValue(name, out id))
				{
					id = _propertyIds.Count + 1;
					_propertyIds[name] = id;
				}
				return id;
			}
		}
	}

	/// <summary>A material keeps the values set on it by property id.</summary>
	public class Material : Object
	{
		private readonly Dictionary<int, object> _properties = new Dictionary<int, object>();

		internal Material()
		{
		}

		public Material(Material source)
		{
			if ((object)source == null)
			{
				throw new ArgumentNullException("source");
			}
			name = source.name;
			_properties = new Dictionary<int, object>(source._properties);
		}

		public void SetColor(int nameID, Color value)
		{
			_properties[nameID] = value;
		}

		public void SetFloat(int nameID, float value)
		{
			_properties[nameID] = value;
		}

		public float GetFloat(int nameID)
		{
			object value;
			return _properties.TryGetValue(nameID, out value) && value is float ? (float)value : 0f;
		}

		public void SetTexture(int nameID, Texture value)
		{
			_properties[nameID] = value;
		}

		/// <summary>
		/// This stub always reads and writes _MainTex; Unity uses the shader's property marked as
		/// the main texture, which is _MainTex only by default.
		/// </summary>
		public Texture mainTexture
		{
			get
			{
				object value;
				return _properties.TryGetValue(Shader.PropertyToID("_MainTex"), out value) ? value as Texture : null;
			}
			set { _properties[Shader.PropertyToID("_MainTex")] = value; }
		}
	}

	public sealed class AssetBundleManifest : Object
	{
		private AssetBundleManifest()
		{
		}
	}
}
