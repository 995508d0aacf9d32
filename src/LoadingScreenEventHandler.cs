/// <summary>
/// Progress of one loading phase, from 0 to 1.
/// </summary>
public delegate void LoadingScreenEventHandler(LoadingPhase inPhase, float inProgress);
