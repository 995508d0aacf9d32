/*
 * Holds one decoration's saved state as six 16-bit fields and converts lists of them to and from a
 * Base64 string of 12-byte records. Position and depth are kept as whole numbers, while scale and
 * rotation are spread across the short range, so values read back after a set can differ slightly
 * from what was set. Decoding accepts only data version 1 and a byte count that is a multiple of
 * 12, returns an empty list otherwise, and sorts the result by z. Encoding keeps the given order.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
/// <summary>
/// Class containing the data required to initialise a zenpond decoration. 
/// </summary>
public class ZenPondDecorationDataClass
{
  /// <summary>
  /// Each record holds tid, x, y, z, scale and rotation, two big-endian bytes each.
  /// </summary>
  private const int DATA_SIZE_IN_BYTES = 12;
  public short tid;
  // Below values are encoded into few bytes using fixed size values.
  private short _x;
  private short _y;
  private short _z;
  private short _s;
  private short _r;

  public float x
  {
    get
    {
      return _x;
    }
    set
    {
      // The cast truncates toward zero, so 12.7 is stored as 12.
      this._x = (short)value;
    }
  }

  public float y
  {
    get
    {
      return _y;
    }
    set
    {
      this._y = (short)value;
    }
  }

  public int z
  {
    get
    {
      return this._z;
    }
    set
    {
      this._z = (short)value;
    }
  }

  /// <summary>
  /// For example, 90 degrees is stored as 32767 * 90 / 360 = 8191.75, truncated to 8191. A stored
  /// 16384 reads back as about 180.
  /// </summary>
  public float rotationInDegrees
  {
    get
    {
      // From 0 to 32767 -> 0 to 360
      return ((float)this._r * 360.0f) / short.MaxValue;
    }
    set
    {
      // from 0 to 360 -> 0 to 32767
      this._r = (short)(value * short.MaxValue / 360.0f);
    }
  }

  public float rotationInRadians
  {
    get
    {
      // From 0 to 32767 -> 0 to 2pi
      return ((float)this._r * 2.0f * Mathf.PI) / short.MaxValue;
    }
    set
    {
      // from 0 to 2pi -> 0 to 32767
      this._r = (short)(value * short.MaxValue / (Mathf.PI*2.0f));
    }
  }
  
  /// <summary>
  /// For example, 0.85 is stored as 0.15 * 32767 / 0.3, truncated to 16383, which reads back as
  /// about 0.85. Values below 0.7 give a negative stored field.
  /// </summary>
  public float scale
  {
    get
    {
      // from 0 to 32767 -> 0.7 to 1
      return (((float)this._s) * (1.0f - 0.7f)) / (short.MaxValue) + 0.7f;
    }
    set
    {
      // from 0.7 to 1 -> 0 to 32767
      this._s = (short)((value - 0.7f) * (short.MaxValue) / (1.0f - 0.7f));
    }
  }

  /// <summary>
  /// Creates the data with all floats defaulted to the original values.
  /// </summary>
  public ZenPondDecorationDataClass(int inTid = -1)
  {
    // Only the type id is set; the other fields start at zero, which reads back as scale 0.7 and
    // rotation 0.
    this.tid = (short)inTid;
  }

  /// <summary>
  /// Copy constructor
  /// </summary>
  public ZenPondDecorationDataClass(ZenPondDecorationDataClass inData)
  {
    this.tid = inData.tid;
    this.x = inData.x;
    this.y = inData.y;
    this.z = inData.z;
    // Scale and rotation are copied through their float properties, so the stored fields are
    // rebuilt from converted values instead of copied directly.
    this.scale = inData.scale;
    this.rotationInDegrees = inData.rotationInDegrees;
  }

  public static List<ZenPondDecorationDataClass> MakeZenPondDecorationsFromServerData(int dataVersion, string base64encodedString)
  {
    List<ZenPondDecorationDataClass> toReturn = new List<ZenPondDecorationDataClass>();

    if ((dataVersion == 1) && (!String.IsNullOrEmpty(base64encodedString)))
    {
      byte[] byteArray = Base64.decodeToByteArray(base64encodedString, true);
      
      // Must be integer multiple.
      if (byteArray.Length % DATA_SIZE_IN_BYTES == 0)
      {
        // For example, 36 bytes give 3 records.
        int numberOfDecorationObjects = byteArray.Length / DATA_SIZE_IN_BYTES;

        for (int i = 0; i < numberOfDecorationObjects; i++)
        {
          ZenPondDecorationDataClass decorationData = new ZenPondDecorationDataClass();
          // Parse from byte array.
          decorationData.ReadBytes(byteArray, i * DATA_SIZE_IN_BYTES);

          toReturn.Add(decorationData);
        }

        // Sorting by z lets the list order follow depth; decorations with equal z have no
        // guaranteed order.
        toReturn.Sort((ZenPondDecorationDataClass a, ZenPondDecorationDataClass b) =>
        {
          return a.z.CompareTo(b.z);
        });
      }
    }

    return toReturn;
  }

  public static string MakeServerDataFromZenPondDecorations(List<ZenPondDecorationDataClass> decorations)
  {
    int numberOfDecorationObjects = decorations.Count;

    if (numberOfDecorationObjects == 0)
    {
      // The decoder treats an empty string as an empty list, so an empty list round-trips.
      return string.Empty;
    }

    byte[] byteArray = new byte[numberOfDecorationObjects * DATA_SIZE_IN_BYTES];


    // Parse everything into the byte array.
    for (int i = 0; i < numberOfDecorationObjects; i++)
    {
      ZenPondDecorationDataClass decorationData = decorations[i];

      decorationData.WriteBytes(byteArray, i * DATA_SIZE_IN_BYTES);
    }

    return Base64.encodeByteArray(byteArray, true);
  }

  private void ReadBytes(byte[] inByteArray, int offset)
  {
    // The high byte is shifted up and the low byte is ORed in; the cast to short restores negative
    // values, so bytes 0xFF 0xFF give -1.
    this.tid = (short)((inByteArray[0 + offset] << 8) | inByteArray[1 + offset]);
    this._x = (short)((inByteArray[2 + offset] << 8) | inByteArray[3 + offset]);
    this._y = (short)((inByteArray[4 + offset] << 8) | inByteArray[5 + offset]);
    this._z = (short)((inByteArray[6 + offset] << 8) | inByteArray[7 + offset]);
    this._s = (short)((inByteArray[8 + offset] << 8) | inByteArray[9 + offset]);
    this._r = (short)((inByteArray[10 + offset] << 8) | inByteArray[11 + offset]);
  }
  private void WriteBytes(byte[] inByteArray, int offset)
  {
    // Each (byte) cast keeps only the low 8 bits, matching the order that ReadBytes expects.
    inByteArray[0 + offset] = (byte)(tid >> 8);
    inByteArray[1 + offset] = (byte)(tid);
    inByteArray[2 + offset] = (byte)(_x >> 8);
    inByteArray[3 + offset] = (byte)(_x);
    inByteArray[4 + offset] = (byte)(_y >> 8);
    inByteArray[5 + offset] = (byte)(_y);
    inByteArray[6 + offset] = (byte)(_z >> 8);
    inByteArray[7 + offset] = (byte)(_z);
    inByteArray[8 + offset] = (byte)(_s >> 8);
    inByteArray[9 + offset] = (byte)(_s);
    inByteArray[10 + offset] = (byte)(_r >> 8);
    inByteArray[11 + offset] = (byte)(_r);
  }
}
