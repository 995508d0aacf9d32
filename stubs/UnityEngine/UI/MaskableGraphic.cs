// Stands in for the Unity engine's UI: a graphic that a mask may clip.
namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic
	{
	}
}
