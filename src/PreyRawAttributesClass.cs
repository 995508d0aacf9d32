using System;

/// <summary>
/// What eating a prey does to the fish for a while: extra speed, as a fraction added to the fish's
/// own (0.2 is 20% more). Effects add up in EffectsClass.CombinedEffect. A non-zero
/// unique_id lets only one effect of its kind run; expiry is the game tick (ms) it ends at, 0 for
/// never; removeCallback is called with removeCallbackData when it is removed.
/// </summary>
public class PreyRawAttributesClass
{
	public uint unique_id;
	public int expiry;
	public float speed;
	public Action<object> removeCallback;
	public object removeCallbackData;

	public PreyRawAttributesClass()
	{
	}

	public PreyRawAttributesClass(uint inUniqueId, float inSpeed, int inExpiry)
	{
		unique_id = inUniqueId;
		speed = inSpeed;
		expiry = inExpiry;
	}

	public void Reset()
	{
		speed = 0f;
	}

	public void CombineWith(PreyRawAttributesClass inOther)
	{
		speed += inOther.speed;
	}
}
