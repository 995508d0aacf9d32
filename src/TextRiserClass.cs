using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a short message over the pond that rises and fades away.
/// </summary>
public class TextRiserClass : MonoBehaviour
{
	public const float RISE_SECONDS = 2;
	public const float RISE_DISTANCE = 100;

	[SerializeField] private Text _text;

	private IEnumerator _riseCoroutine;

	public void Display(string inMessage)
	{
		if (_riseCoroutine != null)
		{
			StopCoroutine(_riseCoroutine);
			_riseCoroutine = null;
		}
		_text.text = inMessage;
		// Off screen the message is dropped rather than left standing.
		_text.gameObject.SetActive(isActiveAndEnabled);
		if (isActiveAndEnabled)
		{
			StartCoroutine(_riseCoroutine = Rise());
		}
	}

	private IEnumerator Rise()
	{
		float elapsed = 0;
		Color colour = _text.color;
		while (elapsed < RISE_SECONDS)
		{
			float progress = elapsed / RISE_SECONDS;
			_text.transform.localPosition = new Vector3(0, RISE_DISTANCE * progress, 0);
			colour.a = 1 - progress;
			_text.color = colour;
			yield return null;
			elapsed += Time.deltaTime;
		}
		_text.gameObject.SetActive(false);
		_text.transform.localPosition = Vector3.zero;
		colour.a = 1;
		_text.color = colour;
		_riseCoroutine = null;
	}
}
