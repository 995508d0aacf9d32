/// <summary>
/// A player's or a friend's identity: the game uid, the social platform id, the display name and
/// the picture address.
/// </summary>
public class UserProfileClass
{
	public string Uid { get; set; }
	public string PlatformId { get; set; }
	public string Name { get; set; }
	public string PictureUrl { get; set; }

	public void Clear()
	{
		Uid = null;
		PlatformId = null;
		Name = null;
		PictureUrl = null;
	}
}
