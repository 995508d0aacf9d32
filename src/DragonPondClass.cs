using UnityEngine;

/// <summary>
/// The dragon realm, where an ascended koi collects essence. The essence a visit can give lies
/// between the bounds PondData sets (SetDragonRealmMinMaxEssenceCounts).
/// </summary>
public class DragonPondClass : MonoBehaviour
{
	public static DragonPondClass Obj = null;

	private static int _minEssence = 5;
	private static int _maxEssence = 20;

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
		_minEssence = inMin;
		_maxEssence = inMax;
	}

	public void FrameUpdate(float inDeltaSeconds, int inCurrentUpdateTick)
	{
		// Nothing in the game starts a visit, so there is nothing to move.
	}
}
