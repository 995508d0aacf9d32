/*
 * Sets a glow's alpha to the given maximum, then starts a 1.3-second linear tween fading it toward
 * zero, marked to reverse, so the glow pulses.
 */
using UnityEngine;
using AssetBundles;

public static class ButtonGlowPulser
{
	public static void PulseButtonGlow(EasyMonoBehaviour inButtonGlow, float inMaxValue)
	{
		var time = 1.3f;

		inButtonGlow.alpha = inMaxValue;

		var t = new Tween(inButtonGlow, time, lib.utils.Common.Transitions.LINEAR, false);
		t.fadeTo(0);
		t.reverse = true;
		t.repeatCount = 0;
		t.Activate();
    }
}
