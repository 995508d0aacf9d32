/// <summary>
/// The start-up downloads the loading screen waits for; GameClass raises LoadingScreenEvent with one
/// of these when its file has arrived.
/// </summary>
public enum LoadingPhase
{
	DOWNLOADING_PONDDATA_JSON,
	DOWNLOADING_GEMSDATA_JSON,
	DOWNLOADING_ITEMDATA_JSON,
	DOWNLOADING_GAMESERVICESDATA_JSON,
}
