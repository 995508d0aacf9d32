using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button that can pulse its scale to draw the eye, for example while a reward waits to be
/// claimed. The pulse runs as a coroutine, so it only runs while the button is in the hierarchy.
/// Its image is the button's face.
/// </summary>
[RequireComponent(typeof(Image))]
public class PulsingButtonClass : Button
{
	public const float PULSE_SECONDS = 0.8f;
	public const float PULSE_SCALE = 1.1f;

	/// <summary>
	/// The button's label, a child that callers reach with GetComponentInChildren&lt;Text&gt;().
	/// </summary>
	[SerializeField] private Text _label;

	private IEnumerator _pulseCoroutine;

	public void SetPulsing(bool inPulsing)
	{
		StopPulse();
		if (inPulsing && isActiveAndEnabled)
		{
			StartCoroutine(_pulseCoroutine = Pulse());
		}
	}

	private void StopPulse()
	{
		if (_pulseCoroutine != null)
		{
			StopCoroutine(_pulseCoroutine);
			_pulseCoroutine = null;
		}
		transform.localScale = Vector3.one;
	}

	private IEnumerator Pulse()
	{
		float elapsed = 0;
		while (true)
		{
			elapsed += Time.unscaledDeltaTime;
			// 0 at the start of each pulse, 1 half way through.
			float ratio = 0.5f - 0.5f * Mathf.Cos(elapsed / PULSE_SECONDS * Mathf.PI * 2);
			transform.localScale = Vector3.one * Mathf.Lerp(1, PULSE_SCALE, ratio);
			yield return null;
		}
	}

	protected override void OnDisable()
	{
		_pulseCoroutine = null;
		transform.localScale = Vector3.one;
		base.OnDisable();
	}
}
