/*
 * Holds inspector-assigned references for one crafting panel: three slots, plus and tick images,
 * two count labels, a craft button and a glow line, with hidden fields for three data objects and
 * a list of slot images.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;
using lib.utils;
using lib.locale;

public class CraftPanelClass : MonoBehaviour
{
	public int Index;
	public GameObject Slot01;
	public GameObject Slot02;
	public GameObject Slot03;
	public GameObject ImagePlus;
	public GameObject ImageTick;
	public Text Count01;
	public Text Count02;

	public PulsingButtonClass CraftButton;
	public Image Glowline;

	[HideInInspector]
	public GameObject Data01;
	[HideInInspector]
	public GameObject Data02;
	[HideInInspector]
	public GameObject Data03;

	[HideInInspector]
	public List<GameObject> SlotImages;
}
