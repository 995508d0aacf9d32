using UnityEngine;

/// <summary>
/// Joins the skinned meshes of a dragon's parts (its children) into one SkinnedMeshRenderer on its
/// own object, so one material can colour the whole dragon. Nothing is drawn, so the sorting order
/// given is not kept.
/// </summary>
public class SkinnedMeshCombiner : MonoBehaviour
{
	private bool _isMeshCombined;

	public bool isMeshCombined
	{
		get { return _isMeshCombined; }
	}

	public int CombinedMeshSortingOrder
	{
		set { }
	}

	/// <summary>
	/// The combined renderer takes the material of the first part; the parts are hidden.
	/// </summary>
	public void CombineMesh()
	{
		SkinnedMeshRenderer combined = GetComponent<SkinnedMeshRenderer>();
		if (combined == null)
		{
			combined = gameObject.AddComponent<SkinnedMeshRenderer>();
		}
		bool materialTaken = _isMeshCombined;
		SkinnedMeshRenderer[] parts = GetComponentsInChildren<SkinnedMeshRenderer>(true);
		foreach (SkinnedMeshRenderer part in parts)
		{
			if (part != combined)
			{
				if (!materialTaken)
				{
					combined.sharedMaterial = part.sharedMaterial;
					materialTaken = true;
				}
				part.gameObject.SetActive(false);
			}
		}
		_isMeshCombined = true;
	}
}
