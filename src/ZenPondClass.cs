using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The zen pond: the decorations of the player's pond or a friend's, and their koi swimming among
/// them. In the player's own pond one decoration at a time is edited: it is selected (by touch, or
/// as a new preview from the shop), moved, scaled, turned and re-stacked by the touch handler, then
/// kept, discarded or removed. Its decoration manager makes, pools and orders the decorations.
/// </summary>
public class ZenPondClass : MonoBehaviour
{
	public delegate void DecorationPopulationCompleteEventHandler();

	/// <summary>
	/// Raised when PopulateDecorations has put every decoration in the pond.
	/// </summary>
	public static event DecorationPopulationCompleteEventHandler DecorationPopulationCompleteHandler;

	public static ZenPondClass Obj = null;

	public const int LAYER_COUNT = 8;
	private const float LAYER_Z_SPACING = 1f;
	private const float COPY_OFFSET = 30f;

#pragma warning disable 0649
	[SerializeField] private ZenPondDecorationManagerClass _decorationManager;
#pragma warning restore 0649

	private ZenPondTouchHandlerClass _touchHandler;
	private ZenPondDecorationClass _selectedDecoration;
	private ZenPondDecorationDataClass _selectedDecorationBeforeEdit;
	private readonly List<FishControlClass> _pondFishes = new List<FishControlClass>();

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

	/// <summary>
	/// Run once by the pond screen before it first shows. It also gives the decoration manager what
	/// the pond's prefab gives it: eight layers, lowest first.
	/// </summary>
	public void Initialise()
	{
		Obj = this;
		_touchHandler = new ZenPondTouchHandlerClass(this);

		List<Transform> layers = new List<Transform>();
		for (int i = 0; i < LAYER_COUNT; i++)
		{
			Transform layer = new GameObject("Layer" + i).transform;
			layer.SetParent(_decorationManager.transform, false);
			layer.localPosition = new Vector3(0f, 0f, -i * LAYER_Z_SPACING);
			layers.Add(layer);
		}
		typeof(ZenPondDecorationManagerClass).GetField("_layerList", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(_decorationManager, layers);
	}

	/// <summary>
	/// The data of the decoration being edited; null when none is.
	/// </summary>
	public ZenPondDecorationDataClass SelectedDecorationData
	{
		get { return _selectedDecoration != null ? _selectedDecoration.Data : null; }
	}

	public ZenPondDecorationClass SelectedDecoration
	{
		get { return _selectedDecoration; }
	}

	/// <summary>
	/// Empties the pond, as on logout.
	/// </summary>
	public void ResetPond()
	{
		_selectedDecoration = null;
		_selectedDecorationBeforeEdit = null;
		if (_decorationManager != null)
		{
			_decorationManager.ClearAllDecorations();
		}
		RefreshPondFishes(null);
	}

	/// <summary>
	/// Leaving the pond drops an edit under way: a preview goes, a placed decoration keeps its last
	/// saved look.
	/// </summary>
	public void SetActive(bool inActive, ScreenPanelBaseClass.Mode inMode)
	{
		if (!inActive)
		{
			SetTouchHandlerActiveTo(false);
			if (_selectedDecoration != null)
			{
				if (GameClass.Obj.GameData.ZenPondDecorationPlacements.Contains(_selectedDecoration.Data))
				{
					StopEditingAndDiscardChanges();
				}
				else
				{
					RemoveDecorationFromPond();
				}
			}
		}
	}

	public void PopulateDecorations(List<ZenPondDecorationDataClass> inDecorations)
	{
		_selectedDecoration = null;
		_decorationManager.ClearAllDecorations();
		if (inDecorations != null)
		{
			foreach (ZenPondDecorationDataClass decoration in inDecorations)
			{
				_decorationManager.MakeDecoration(decoration, false);
			}
			if (inDecorations == GameClass.Obj.GameData.ZenPondDecorationPlacements)
			{
				ZenPondTouchHandlerClass.RememberSavedLayout(inDecorations);
			}
		}
		if (DecorationPopulationCompleteHandler != null)
		{
			DecorationPopulationCompleteHandler();
		}
	}

	/// <summary>
	/// The koi of the pond's owner swim in it.
	/// </summary>
	public void RefreshPondFishes(List<GeneticsClass> inFishes)
	{
		foreach (FishControlClass fish in _pondFishes)
		{
			if (fish != null)
			{
				Destroy(fish.gameObject);
			}
		}
		_pondFishes.Clear();
		if (inFishes == null)
		{
			return;
		}
		foreach (GeneticsClass genetics in inFishes)
		{
			GameObject fishObject = new GameObject("Koi" + genetics.Fid);
			fishObject.transform.SetParent(transform, false);
			FishControlClass fish = fishObject.AddComponent<FishControlClass>();
			Vector2 start = RandomPondPoint();
			fish.Initialise(genetics, start.x, start.y);
			_pondFishes.Add(fish);
		}
	}

	public void SetTouchHandlerActiveTo(bool inActive)
	{
		if (_touchHandler != null)
		{
			_touchHandler.SetActive(inActive);
		}
	}

	/// <summary>
	/// Puts a decoration of this kind in the middle of the pond, to be edited (and bought, if it is
	/// not owned).
	/// </summary>
	public void PlaceNewDecoration(int inTid)
	{
		if (_selectedDecoration != null)
		{
			StopEditing();
		}
		ZenPondDecorationDataClass data = new ZenPondDecorationDataClass(inTid);
		data.x = 0f;
		data.y = 0f;
		data.scale = 1f;
		data.rotationInDegrees = 0f;
		ZenPondDecorationClass decoration = _decorationManager.MakeDecoration(data, true);
		if (decoration != null)
		{
			BeginEditing(decoration);
		}
	}

	/// <summary>
	/// Starts editing a decoration of the pond; the screen hears of it.
	/// </summary>
	public void SelectDecoration(ZenPondDecorationClass inDecoration)
	{
		BeginEditing(inDecoration);
	}

	public void StopEditing()
	{
		ZenPondDecorationClass decoration = _selectedDecoration;
		EndEditing(true);
		if (decoration != null)
		{
			decoration.TriggerDropEffect();
		}
	}

	public void StopEditingAndDiscardChanges()
	{
		if (_selectedDecoration != null && _selectedDecorationBeforeEdit != null)
		{
			_selectedDecoration.x = _selectedDecorationBeforeEdit.x;
			_selectedDecoration.y = _selectedDecorationBeforeEdit.y;
			_selectedDecoration.scaleXY = _selectedDecorationBeforeEdit.scale;
			_selectedDecoration.rotationDegrees = _selectedDecorationBeforeEdit.rotationInDegrees;
		}
		EndEditing(true);
	}

	public void RemoveDecorationFromPond()
	{
		if (_selectedDecoration != null)
		{
			_decorationManager.RemoveDecoration(_selectedDecoration);
		}
		EndEditing(true);
	}

	/// <summary>
	/// Keeps the decoration being edited where it is and starts editing a copy of it beside it.
	/// </summary>
	public void PlaceAnotherCurrentDecoration()
	{
		if (_selectedDecoration == null)
		{
			return;
		}
		ZenPondDecorationClass original = _selectedDecoration;
		ZenPondDecorationDataClass copy = new ZenPondDecorationDataClass(original.Data);
		copy.x = original.Data.x + COPY_OFFSET;
		copy.y = original.Data.y - COPY_OFFSET;
		EndEditing(false);
		original.TriggerDropEffect();
		ZenPondDecorationClass decoration = _decorationManager.MakeDecoration(copy, true);
		if (decoration != null)
		{
			_selectedDecoration = decoration;
			_selectedDecorationBeforeEdit = null;
			decoration.TriggerPickUpEffect();
		}
	}

	public void FrameUpdate(float inDeltaSeconds, int inCurrentUpdateTick)
	{
		if (!isActiveAndEnabled)
		{
			return;
		}
		if (_touchHandler != null)
		{
			_touchHandler.ProcessTouches();
		}
		foreach (FishControlClass fish in _pondFishes)
		{
			if (!fish.HasTarget)
			{
				Vector2 target = RandomPondPoint();
				fish.SetTarget(target.x, target.y);
			}
			fish.FrameUpdate(inDeltaSeconds, inCurrentUpdateTick);
		}
	}

	/// <summary>
	/// Half the internal screen each way from the centre.
	/// </summary>
	public static Vector2 HalfSize
	{
		get { return new Vector2(DeviceDetailsClass.Obj.InternalWidth * 0.5f, DeviceDetailsClass.Obj.InternalHeight * 0.5f); }
	}

	private static Vector2 RandomPondPoint()
	{
		Vector2 half = HalfSize;
		return new Vector2(Random.Range(-half.x, half.x), Random.Range(-half.y, half.y));
	}

	private void BeginEditing(ZenPondDecorationClass inDecoration)
	{
		_selectedDecoration = inDecoration;
		_selectedDecorationBeforeEdit = new ZenPondDecorationDataClass(inDecoration.Data);
		inDecoration.TriggerPickUpEffect();
		ZenPondTouchHandlerClass.RaiseDecorationSelected();
	}

	private void EndEditing(bool inRaiseEvent)
	{
		bool wasEditing = _selectedDecoration != null;
		_selectedDecoration = null;
		_selectedDecorationBeforeEdit = null;
		if (wasEditing && inRaiseEvent)
		{
			ZenPondTouchHandlerClass.RaiseCancelEdit();
		}
	}
}
