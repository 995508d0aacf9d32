/// <summary>
/// The friends list; its row with INVITE_FRIENDS_ID as id invites social friends to the game.
/// </summary>
public class ListCollectionFriendsClass : ListCollectionBaseClass
{
	public const string INVITE_FRIENDS_ID = "inviteFriends";
}
