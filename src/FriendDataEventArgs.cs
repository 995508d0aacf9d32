using System;

public delegate void FriendDataEvent(FriendDataEventArgs e);

/// <summary>
/// A friend's social platform id and profile; the profile is null when the social friend does not
/// play the game.
/// </summary>
public class FriendDataEventArgs : EventArgs
{
	public readonly string PlatformId;
	public readonly UserProfileClass UserProfile;

	public FriendDataEventArgs(string inPlatformId, UserProfileClass inUserProfile)
	{
		PlatformId = inPlatformId;
		UserProfile = inUserProfile;
	}
}
