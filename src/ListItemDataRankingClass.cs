/// <summary>
/// Leaderboard row data: numeric id, uid, thumbnail URL, label, score, whether the row is the
/// player's own, and an add-button flag that defaults to false.
/// </summary>
public class ListItemDataRankingClass : ListItemDataBaseClass
{
	public int Id;
	public string Uid;
	public string ThumbnailUrl;
	public string Label;
	public int Score;
	public bool IsPlayer;
	public bool HasAddButton;

	public ListItemDataRankingClass(int inId, string inUid, string inThumbnailUrl, string inLabel, int inScore, bool inIsPlayer, bool inHasAddButton = false)
	{
		Id = inId;
		Uid = inUid;
		ThumbnailUrl = inThumbnailUrl;
		Label = inLabel;
		Score = inScore;
		IsPlayer = inIsPlayer;
		HasAddButton = inHasAddButton;
	}
}
