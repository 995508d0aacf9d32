using UnityEngine;

/// <summary>
/// The dragon realm, where an ascended koi collects essence. Nothing in the game starts a visit, so
/// the essence bounds PondData sets (SetDragonRealmMinMaxEssenceCounts) are not kept.
/// </summary>
public class DragonPondClass : MonoBehaviour
{
	public static DragonPondClass Obj = null;

	private void Awake()
	{
		Obj = this;
	}

	private void OnDestroy()
	{
		if (Obj == this)
		{
			Obj = null;
		}
	}

	public static void SetDragonRealmMinMaxEssenceCounts(int inMin, int inMax)
	{
	}

	public void FrameUpdate(float inDeltaSeconds, int inCurrentUpdateTick)
	{
		// Nothing in the game starts a visit, so there is nothing to move.
	}
}
