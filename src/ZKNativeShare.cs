using UnityEngine;

/// <summary>
/// Shares a picture of the zen pond through the phone's share sheet. There is no share sheet here,
/// so it logs what it would share.
/// </summary>
public class ZKNativeShare
{
	private static ZKNativeShare _obj;

	public static ZKNativeShare Obj
	{
		get
		{
			if (_obj == null)
			{
				_obj = new ZKNativeShare();
			}
			return _obj;
		}
	}

	public void ShareZenPond(Camera inCamera)
	{
		int decorations = GameClass.Obj != null ? GameClass.Obj.GameData.ZenPondDecorationPlacements.Count : 0;
		Debug.Log("ZKNativeShare.ShareZenPond: would share a " + inCamera.pixelWidth + "x" + inCamera.pixelHeight + " picture of the zen pond (" + decorations + " decorations) seen by " + inCamera.name);
	}
}
