/*
 * Keeps one static instance that records the main scene's listed root objects and the direct
 * children of its screen canvas and optional popup canvas, returning each set as a new array.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainSceneAdditiveLoadHelper : MonoBehaviour
{
	[SerializeField]
	private GameObject _screenCanvas;

	[SerializeField]
	private GameObject _nonFishPopupCanvas;

	[SerializeField]
	private GameObject _editorOnlyUICamera;

	[SerializeField]
	private List<GameObject> _rootLevelGameObjectVariants;

	private List<RectTransform> _screenCanvasChildrenVariants;

	private List<RectTransform> _nonFishPopupCanvasChildrenVariants;

	/// <summary>
	/// Set by the first Awake and cleared only by that same instance's OnDestroy.
	/// </summary>
	private static MainSceneAdditiveLoadHelper Obj { get; set; }

	public static GameObject[] RootLevelGameObjectVariants
	{
		get
		{
			return Obj._rootLevelGameObjectVariants.ToArray();
		}
	}

	public static RectTransform[] ScreenCanvasChildrenVariants
	{
		get
		{
			return Obj._screenCanvasChildrenVariants.ToArray();
		}
	}

	public static RectTransform[] NonFishPopupCanvasChildrenVariants
	{
		get
		{
			// Returns null when no popup canvas is assigned, because Awake leaves that list unset
			// in that case.
			return (Obj._nonFishPopupCanvas != null) ? Obj._nonFishPopupCanvasChildrenVariants.ToArray() : null;
		}
	}

	private void Awake()
	{
		// The editor-only camera is destroyed on every Awake, before the instance check.
		UnityEngine.Object.Destroy(_editorOnlyUICamera);
		if (Obj == null)
		{
			Obj = this;
		}
		else if (Obj != this)
		{
			UnityEngine.Object.Destroy(this);
		}
		_screenCanvasChildrenVariants = new List<RectTransform>();
		for (int i = 0; i < _screenCanvas.transform.childCount; i++)
		{
			// Collects only direct children, in sibling order.
			_screenCanvasChildrenVariants.Add(_screenCanvas.transform.GetChild(i).GetComponent<RectTransform>());
		}
		if (_nonFishPopupCanvas != null)
		{
			_nonFishPopupCanvasChildrenVariants = new List<RectTransform>();
			for (int j = 0; j < _nonFishPopupCanvas.transform.childCount; j++)
			{
				_nonFishPopupCanvasChildrenVariants.Add(_nonFishPopupCanvas.transform.GetChild(j).GetComponent<RectTransform>());
			}
		}
	}

	private void OnDestroy()
	{
		if (Obj == this)
		{
			Obj = null;
		}
	}
}
