/// <summary>
/// Listener for GoogleMobileAdsManager.OnVideoFailedToLoad.
/// </summary>
public delegate void VideoFailedToLoadHandler(AdRequestError inError);
