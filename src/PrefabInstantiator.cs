using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes the objects the game builds at run time from its prefabs: info panels, the item icons of
/// the level-unlock popup and the egg of the mating scene. Each Make returns a new object that the
/// caller owns.
/// </summary>
public class PrefabInstantiator : MonoBehaviour
{
	private static PrefabInstantiator _obj;

	/// <summary>
	/// Made on first use in the active scene.
	/// </summary>
	public static PrefabInstantiator Obj
	{
		get
		{
			if (_obj == null)
			{
				_obj = new GameObject("PrefabInstantiator").AddComponent<PrefabInstantiator>();
			}
			return _obj;
		}
	}

	/// <summary>
	/// An info panel frame under the info panel controller: a tappable image with a child text.
	/// The caller adds the InfoPanelBaseClass type it wants.
	/// </summary>
	public GameObject MakeInfoPanel()
	{
		GameObject panel = MakeUIObject("InfoPanel", InfoPanelControllerClass.Obj != null ? InfoPanelControllerClass.Obj.transform : null);
		panel.AddComponent<CanvasGroup>();
		panel.AddComponent<Image>();
		panel.AddComponent<Button>();
		MakeUIObject("Text", panel.transform).AddComponent<Text>();
		return panel;
	}

	public GameObject MakeUnlockPreyUI()
	{
		GameObject prey = MakeUIObject("UnlockPrey", null);
		prey.AddComponent<Image>();
		return prey;
	}

	/// <summary>
	/// A gem: the colour layer on the root and the symbol layer as its child.
	/// </summary>
	public GameObject MakeUnlockGemUI()
	{
		GameObject gem = MakeUIObject("UnlockGem", null);
		gem.AddComponent<Image>();
		MakeUIObject("Symbol", gem.transform).AddComponent<Image>();
		return gem;
	}

	public GameObject MakeUnlockPortalUI()
	{
		GameObject portal = MakeUIObject("UnlockPortal", null);
		portal.AddComponent<Image>();
		return portal;
	}

	/// <summary>
	/// An egg in the pond scene.
	/// </summary>
	public GameObject MakeEggForScene()
	{
		GameObject egg = new GameObject("Egg");
		if (PondClass.Obj != null)
		{
			egg.transform.SetParent(PondClass.Obj.transform, false);
		}
		egg.AddComponent<EggClass>();
		return egg;
	}

	private GameObject MakeUIObject(string inName, Transform inParent)
	{
		GameObject uiObject = new GameObject(inName, typeof(RectTransform));
		if (inParent != null)
		{
			uiObject.transform.SetParent(inParent, false);
		}
		return uiObject;
	}
}
