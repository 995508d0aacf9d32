using UnityEngine;

/// <summary>
/// Friend or suggested friend row data; Id may be the invite-friends marker, which the row shows as
/// an invite label.
/// </summary>
public class ListItemDataFriendClass : ListItemDataBaseClass
{
    public string ActionLabel;
    public bool ShowDelete;
    public string Name;
    public string Id;
    public string ImageUrl;
    public UserProfileClass UserProfile;
    public Sprite ProfileSprite;

	/* 
	 * UserProfile is null if this [added friend] is describing a [suggested friend], that is, not yet a friend
	 */
	public ListItemDataFriendClass(string inActionLabel, bool inShowDelete, string inName, string inId, string inImageUrl, UserProfileClass inUserProfile = null, Sprite inProfileSprite = null)
	{
        ActionLabel = inActionLabel;
        ShowDelete = inShowDelete;
        Name = inName;
        Id = inId;
        ImageUrl = inImageUrl;
        UserProfile = inUserProfile;
		ProfileSprite = inProfileSprite;
	}
}
