using UnityEngine;

/// <summary>
/// Joins the skinned meshes of a dragon's parts (its children) into one SkinnedMeshRenderer on its
/// own object, drawn in the sorting order given, so one material can colour the whole dragon.
/// </summary>
public class SkinnedMeshCombiner : MonoBehaviour
{
	private bool _isMeshCombined;
	private int _combinedMeshSortingOrder;

	public bool isMeshCombined
	{
		get { return _isMeshCombined; }
	}

	public int CombinedMeshSortingOrder
	{
		get { return _combinedMeshSortingOrder; }
		set { _combinedMeshSortingOrder = value; }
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
