/*
 * Contract for dragon views: coloured and skinned, or shown as a silhouette.
 */
using UnityEngine;

public abstract class DragonUIRepresentation : EasyMonoBehaviour {

	public abstract void SetColorsAndSkin(Color inBaseColor, Color inPatternColor, int inPatternIndex);
	public abstract void SetSilhouette();
}
