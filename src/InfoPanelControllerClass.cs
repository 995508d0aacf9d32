using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the info panels, the short notices that slide in over the game, one at a time in the
/// order they were made. A unique panel type is shown at most once at a time. The component sits
/// in the main scene, on the object that holds the panels.
/// </summary>
public class InfoPanelControllerClass : MonoBehaviour
{
	public const int DEFAULT_DISPLAY_SECONDS = 3;

	private static InfoPanelControllerClass _obj;

	private readonly List<InfoPanelBaseClass> _panels = new List<InfoPanelBaseClass>();

	public static InfoPanelControllerClass Obj
	{
		get { return _obj; }
	}

	private void Awake()
	{
		_obj = this;
	}

	private void OnDestroy()
	{
		if (_obj == this)
		{
			_obj = null;
		}
	}

	/// <summary>
	/// Makes a panel of the given InfoPanelBaseClass type shown for inDisplaySeconds, unless one of
	/// that type is already waiting or showing, or there is no controller yet.
	/// </summary>
	public static void InitialiseUniqueInfoPanel(Type inPanelType, int inDisplaySeconds)
	{
		if (_obj == null || _obj.FindPanel(inPanelType) != null)
		{
			return;
		}
		InfoPanelBaseClass panel = (InfoPanelBaseClass)PrefabInstantiator.Obj.MakeInfoPanel().AddComponent(inPanelType);
		panel.Initialise(inDisplaySeconds);
	}

	/// <summary>
	/// Takes away the panel of the given type, whether waiting or showing.
	/// </summary>
	public static void RemoveUniqueInfoPanel(Type inPanelType)
	{
		if (_obj == null)
		{
			return;
		}
		InfoPanelBaseClass panel = _obj.FindPanel(inPanelType);
		if (panel != null)
		{
			panel.Hide();
		}
	}

	private InfoPanelBaseClass FindPanel(Type inPanelType)
	{
		_panels.RemoveAll(panel => panel == null);
		return _panels.Find(panel => panel.GetType() == inPanelType);
	}

	/// <summary>
	/// Queues the panel; it shows at once when no other panel is showing.
	/// </summary>
	public void AddPanel(InfoPanelBaseClass inPanel)
	{
		_panels.RemoveAll(panel => panel == null);
		_panels.Add(inPanel);
		if (_panels[0] == inPanel)
		{
			inPanel.Show();
		}
		else
		{
			inPanel.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Takes the panel out of the queue and shows the next one.
	/// </summary>
	public void RemovePanel(InfoPanelBaseClass inPanel)
	{
		bool wasShowing = _panels.Count > 0 && _panels[0] == inPanel;
		_panels.Remove(inPanel);
		_panels.RemoveAll(panel => panel == null);
		if (wasShowing && _panels.Count > 0)
		{
			_panels[0].gameObject.SetActive(true);
			_panels[0].Show();
		}
	}
}
