using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows what an egg may hatch into: a koi takes its pattern, its base colour and its spot colour
/// each from one of its two parents, which gives up to eight looks.
/// </summary>
public class PossibleOffspringsDiagramClass : MonoBehaviour
{
#pragma warning disable 0649
	[SerializeField] private Text _offspringText;
#pragma warning restore 0649

	private readonly List<GeneticsClass> _possibleOffspring = new List<GeneticsClass>();

	public void SetActive(bool inActive)
	{
		gameObject.SetActive(inActive);
	}

	/// <summary>
	/// The parents' genetics strings; an unreadable parent leaves the diagram empty.
	/// </summary>
	public void SetParentData(string inTriggerFishData, string inPartnerData)
	{
		_possibleOffspring.Clear();
		GeneticsClass trigger = GeneticsClass.MakeFromString(inTriggerFishData);
		GeneticsClass partner = GeneticsClass.MakeFromString(inPartnerData);
		List<string> names = new List<string>();
		if (trigger != null && partner != null)
		{
			GeneticsClass[] parents = new GeneticsClass[] { trigger, partner };
			foreach (GeneticsClass pattern in parents)
			{
				foreach (GeneticsClass baseColour in parents)
				{
					foreach (GeneticsClass spotColour in parents)
					{
						if (!Contains(pattern.SkinPatternIndex, baseColour.ColourBaseIndex, spotColour.ColourSpotIndex))
						{
							GeneticsClass offspring = new GeneticsClass();
							offspring.InitialiseFromSkin(pattern.SkinPatternIndex, baseColour.ColourBaseIndex, spotColour.ColourSpotIndex);
							_possibleOffspring.Add(offspring);
						}
					}
				}
				if (names.IndexOf(pattern.DisplayDefaultName) < 0)
				{
					names.Add(pattern.DisplayDefaultName);
				}
			}
		}
		if (_offspringText != null)
		{
			_offspringText.text = string.Join(" / ", names.ToArray());
		}
	}

	private bool Contains(int inPattern, int inBase, int inSpot)
	{
		foreach (GeneticsClass offspring in _possibleOffspring)
		{
			if (offspring.SkinPatternIndex == inPattern && offspring.ColourBaseIndex == inBase && offspring.ColourSpotIndex == inSpot)
			{
				return true;
			}
		}
		return false;
	}
}
