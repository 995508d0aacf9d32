/*
 * Shows a tap marker made of two ring sprites that repeatedly grow and fade, half a loop apart so
 * the two are never in step. Awake builds the rings and hides the object. Show and Hide set
 * visibility and placement, and the caller drives the animation through FrameUpdate with a time in
 * milliseconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using lib.utils;
using lib.locale;


public class ClickTapClass : EasyMonoBehaviour
{
	private float _startTime;

	private const float LOOP_DURATION = 1.1f;
	private const float MAX_ALPHA = 0.5f;

	private bool _visible;

	[SerializeField] private Material _material;

	private GameObject[] _ring = new GameObject[2];
	private SpriteRenderer[] _ringRenderer = new SpriteRenderer[2];
	/// <summary>
	/// Public and static; set by Start and briefly by CreateRings, and FrameUpdate draws nothing
	/// while it is false.
	/// </summary>
	public static bool _started = false;
	private EasyMonoBehaviour[] _ringEasy = new EasyMonoBehaviour[2];

	private void Awake()
	{
		CreateRings();
		Hide();
	}

	public void Show(float inX, float inY)
	{
		_visible = true;
		gameObject.SetActive(true);
		SetXY(inX, inY);
	}

	public void Hide()
	{
		_visible = false;
		gameObject.SetActive(false);
	}

	private void Start()
	{
		gameObject.SetActive(_visible);
		_started = true;
	}

	void CreateRings()
	{
		var ringSprite = AssetBundles.AssetBundleManager.LoadSprite("zkpond", "ClickTapRing", false);

		// Create twice and set time and rotation to appear both

		for (var i = 0; i < 2; i++)
		{
			_ring[i] = new GameObject("clickTap_ring" + i);
			_ringRenderer[i] = _ring[i].AddComponent<SpriteRenderer>();
			// Each ring gets its own copy of the material.
			_ringRenderer[i].material = new Material(_material);
			_ringEasy[i] = _ring[i].AddComponent<EasyMonoBehaviour>();
			_ringRenderer[i].sprite = ringSprite;
			_ring[i].transform.SetParent(transform);
			_ring[i].transform.localPosition = Vector3.zero;
		}
		// The flags are set only so the FrameUpdate(0) call lays the rings out at time zero, then
		// cleared again.
		_visible = true;
		_started = true;
		_startTime = 0f;
		FrameUpdate(0);

		_visible = false;
		_started = false;
	}

	public void FrameUpdate(int inCurrentTime)
	{
		if (!_visible || !_started)
		{
			return;
		}

		var currentTime = inCurrentTime / 1000f;
		var timeFromStart = currentTime - _startTime;

		var loopTime = timeFromStart % LOOP_DURATION;

		for (var i = 0; i < 2; i++)
		{
			var normalisedT = loopTime / LOOP_DURATION;
			if (i == 1)
			{
				// The second ring runs 0.55 s ahead: at loop time 0.7, (0.7 + 0.55) % 1.1 = 0.15,
				// giving about 0.14.
				normalisedT = ((loopTime + 0.55f) % LOOP_DURATION) / LOOP_DURATION;
			}

			// Each ring grows from 0.3 to full scale over one loop.
			var scale = Mathf.Lerp(.30f, 1.0f, normalisedT);
			_ringEasy[i].scaleXY = scale;

			if (_ringEasy[i].x != 0 || _ringEasy[i].y != 0)
			{
				_ringEasy[i].SetXY(0, 0);
			}

			// Fades in over the first 20% of the loop, holds at 0.5 until halfway, then fades to 0
			// by the end; e.g. normalisedT 0.75 gives alpha 0.25.
			var alpha = MAX_ALPHA;
			if (normalisedT < 0.2)
			{
				alpha = Mathf.Lerp(0, MAX_ALPHA, Mathf.Clamp01(normalisedT * 5f));
			}
			if (normalisedT > 0.5)
			{
				alpha = Mathf.Lerp(MAX_ALPHA, 0, Mathf.Clamp01((normalisedT - .5f) * 2f));
			}
			
			var color = _ringRenderer[i].color;
			color.a = Mathf.Clamp01(alpha);
			_ringRenderer[i].color = color;
		}
	}
}
