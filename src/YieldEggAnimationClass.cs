using System;
using UnityEngine;

/// <summary>
/// The animation of a mating pair yielding an egg: a glow that swells at the mating circle's centre
/// and fades. Half way through it calls its mid point handler (the egg appears), at the end its end
/// point handler.
/// </summary>
public class YieldEggAnimationClass : EasyMonoBehaviour
{
	public const float DURATION_SECONDS = 2f;

	private EventHandler _midPointHandler;
	private EventHandler _endPointHandler;
	private bool _isPlaying;
	private bool _midPointReached;
	private float _elapsedSeconds;

	public static YieldEggAnimationClass Make(EventHandler inMidPointHandler, EventHandler inEndPointHandler)
	{
		YieldEggAnimationClass animation = new GameObject("YieldEggAnimation").AddComponent<YieldEggAnimationClass>();
		animation._midPointHandler = inMidPointHandler;
		animation._endPointHandler = inEndPointHandler;
		animation.gameObject.AddComponent<SpriteRenderer>();
		animation.alpha = 0f;
		return animation;
	}

	public bool IsPlaying
	{
		get { return _isPlaying; }
	}

	/// <summary>
	/// Starts from the beginning; false when it is already playing.
	/// </summary>
	public bool Play()
	{
		if (_isPlaying)
		{
			return false;
		}
		_isPlaying = true;
		_midPointReached = false;
		_elapsedSeconds = 0f;
		gameObject.SetActive(true);
		return true;
	}

	private void Update()
	{
		if (!_isPlaying)
		{
			return;
		}
		_elapsedSeconds += Time.deltaTime;
		float progress = Mathf.Clamp01(_elapsedSeconds / DURATION_SECONDS);
		scaleXY = 0.5f + progress;
		alpha = Mathf.Sin(progress * Mathf.PI);
		if (!_midPointReached && progress >= 0.5f)
		{
			_midPointReached = true;
			if (_midPointHandler != null)
			{
				_midPointHandler(this, EventArgs.Empty);
			}
		}
		if (progress >= 1f)
		{
			_isPlaying = false;
			if (_endPointHandler != null)
			{
				_endPointHandler(this, EventArgs.Empty);
			}
		}
	}
}
