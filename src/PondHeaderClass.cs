using System.Collections;
using UnityEngine;

/// <summary>
/// Header bar over the pond. It can show, after a delay, the hint that asks the player to choose
/// the prey to eat.
/// </summary>
public class PondHeaderClass : MonoBehaviour
{
	public const float CHOOSE_PREY_HINT_SECONDS = 3;
	private const float FADE_SECONDS = 0.3f;

	[SerializeField] private GameObject _choosePreyHint;

	private IEnumerator _hintCoroutine;
	private IEnumerator _fadeCoroutine;

	/// <summary>
	/// Shows the header, at once or fading in.
	/// </summary>
	public void Show(bool inImmediate)
	{
		CanvasGroup canvasGroup = GetCanvasGroup();
		gameObject.SetActive(true);
		if (_fadeCoroutine != null)
		{
			StopCoroutine(_fadeCoroutine);
			_fadeCoroutine = null;
		}
		if (inImmediate || !isActiveAndEnabled)
		{
			canvasGroup.alpha = 1;
		}
		else
		{
			StartCoroutine(_fadeCoroutine = FadeIn(canvasGroup));
		}
	}

	private IEnumerator FadeIn(CanvasGroup inCanvasGroup)
	{
		float elapsed = 0;
		while (elapsed < FADE_SECONDS)
		{
			inCanvasGroup.alpha = elapsed / FADE_SECONDS;
			yield return null;
			elapsed += Time.unscaledDeltaTime;
		}
		inCanvasGroup.alpha = 1;
		_fadeCoroutine = null;
	}

	/// <summary>
	/// Shows the choose-prey hint after inSeconds, for CHOOSE_PREY_HINT_SECONDS. A new call
	/// replaces a hint still pending.
	/// </summary>
	public void DelayedChoosePreyHint(float inSeconds)
	{
		if (_hintCoroutine != null)
		{
			StopCoroutine(_hintCoroutine);
			_hintCoroutine = null;
		}
		_choosePreyHint.SetActive(false);
		if (isActiveAndEnabled)
		{
			StartCoroutine(_hintCoroutine = ChoosePreyHint(inSeconds));
		}
	}

	private IEnumerator ChoosePreyHint(float inSeconds)
	{
		yield return new WaitForSeconds(inSeconds);
		_choosePreyHint.SetActive(true);
		yield return new WaitForSeconds(CHOOSE_PREY_HINT_SECONDS);
		_choosePreyHint.SetActive(false);
		_hintCoroutine = null;
	}

	private CanvasGroup GetCanvasGroup()
	{
		CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
		if (canvasGroup == null)
		{
			canvasGroup = gameObject.AddComponent<CanvasGroup>();
		}
		return canvasGroup;
	}
}
