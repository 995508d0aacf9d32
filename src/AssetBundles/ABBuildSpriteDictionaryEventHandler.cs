namespace AssetBundles
{
	/// <summary>
	/// Progress, from 0 to 1, of building the sprite lookup of a bundle.
	/// </summary>
	public delegate void ABBuildSpriteDictionaryEventHandler(float inProgress);
}
