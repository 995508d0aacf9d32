// Stands in for the Unity engine's UI: a column layout group (kept as data).
namespace UnityEngine.UI
{
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}
}
