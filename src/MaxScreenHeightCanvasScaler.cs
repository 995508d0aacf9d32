/*
 * Stops a camera canvas from getting taller than a set aspect. On Awake, when the screen's
 * height-to-width ratio is at or above max height over max width (17/9 by default), the canvas
 * switches to world space. It is then centred on the camera, sized to the full screen width with
 * its height capped at that ratio, and scaled by the wanted element scale. Listed transforms get
 * the inverse scale to compensate. On other screens the canvas stays in screen-space camera mode.
 */
using UnityEngine;

[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(RectTransform))]
public class MaxScreenHeightCanvasScaler : MonoBehaviour
{
	private Canvas myCanvas;

	private RectTransform myCanvasRectTransform;

	private Camera myCamera;

	[SerializeField]
	private Transform[] TransformsToInverseScaleAsCompensation;

	[SerializeField]
	private float _wantedElementScale = 1f;

	[SerializeField]
	private float _maxSupportedHeightAspect = 17f;

	[SerializeField]
	private float _maxSupportedWidthAspect = 9f;

	private void Awake()
	{
		myCanvas = GetComponent<Canvas>();
		myCanvasRectTransform = myCanvas.GetComponent<RectTransform>();
		myCamera = myCanvas.worldCamera;
		ResizeAccordingToResolution();
	}

	private void ResizeAccordingToResolution()
	{
		float maxSupportedAspect = _maxSupportedHeightAspect / _maxSupportedWidthAspect;
		float screenAspect = (float)myCamera.pixelHeight / myCamera.pixelWidth;
		if (screenAspect >= maxSupportedAspect)
		{
			myCanvas.renderMode = RenderMode.WorldSpace;
			Vector3 screenTopRight = myCamera.ScreenToWorldPoint(new Vector2(myCamera.pixelWidth, myCamera.pixelHeight));
			Vector3 screenBottomLeft = myCamera.ScreenToWorldPoint(Vector2.zero);
			myCanvasRectTransform.localScale = Vector3.one * _wantedElementScale;
			myCanvasRectTransform.position = new Vector3(myCamera.transform.position.x, myCamera.transform.position.y, myCanvasRectTransform.position.z);
			float canvasWidth = screenTopRight.x - screenBottomLeft.x;
			// Dividing by the scale keeps the world width equal to the screen's; e.g. width 10,
			// ratio 17/9 and scale 0.5 give a sizeDelta of 20 by about 37.8.
			myCanvasRectTransform.sizeDelta = new Vector2(canvasWidth, maxSupportedAspect * canvasWidth) / _wantedElementScale;
			foreach (Transform transform in TransformsToInverseScaleAsCompensation)
			{
				transform.localScale = Vector3.one / _wantedElementScale;
			}
		}
		else
		{
			myCanvas.renderMode = RenderMode.ScreenSpaceCamera;
		}
	}

	private void OnValidate()
	{
		// Editor values are clamped to at least 0.01, keeping the ratio and scale divisions away
		// from zero.
		if (_wantedElementScale < 0.01f)
		{
			_wantedElementScale = 0.01f;
		}
		if (_maxSupportedHeightAspect < 0.01f)
		{
			_maxSupportedHeightAspect = 0.01f;
		}
		if (_maxSupportedWidthAspect < 0.01f)
		{
			_maxSupportedWidthAspect = 0.01f;
		}
	}
}
