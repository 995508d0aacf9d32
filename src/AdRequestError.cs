/// <summary>
/// Why a rewarded video failed to load, picked from the ad SDK's failure message.
/// </summary>
public enum AdRequestError
{
	UNKNOWN,
	INTERNAL_ERROR,
	INVALID_REQUEST,
	NETWORK_ERROR,
	NO_FILL
}
