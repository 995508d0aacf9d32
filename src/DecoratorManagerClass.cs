using UnityEngine;
using lib.utils;

/// <summary>
/// The flowers floating in the main pond; a treasure on offer shows in one of them. The pool is
/// built afresh on every game start.
/// </summary>
public class DecoratorManagerClass : MonoBehaviour
{
	public static DecoratorManagerClass Obj = null;

	private Pool<EasyMonoBehaviour> _flowerPool = new Pool<EasyMonoBehaviour>();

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

	public void InitialisePools()
	{
		_flowerPool.ReleaseAll();
		EasyMonoBehaviour flower;
		while ((flower = _flowerPool.Get()) != null)
		{
			Destroy(flower.gameObject);
		}
		_flowerPool = new Pool<EasyMonoBehaviour>();
	}

	/// <summary>
	/// A flower at the point, under inParent.
	/// </summary>
	public EasyMonoBehaviour PlaceFlower(Transform inParent, float inX, float inY)
	{
		EasyMonoBehaviour flower = _flowerPool.Get();
		if (flower == null)
		{
			GameObject flowerObject = new GameObject("Flower");
			flowerObject.AddComponent<SpriteRenderer>();
			flower = flowerObject.AddComponent<EasyMonoBehaviour>();
			_flowerPool.Add(flower);
		}
		flower.transform.SetParent(inParent, false);
		flower.gameObject.SetActive(true);
		flower.SetXY(inX, inY);
		return flower;
	}

	public void RemoveFlower(EasyMonoBehaviour inFlower)
	{
		if (inFlower != null)
		{
			inFlower.gameObject.SetActive(false);
			_flowerPool.Release(inFlower);
		}
	}
}
