using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using lib.locale;

/// <summary>
/// The loading screen of the loadingScreen scene. It shows the progress of the start-up downloads
/// that GameClass reports through LoadingScreenEvent, and is ready to close once every phase is
/// complete and it has been up for MINIMUM_DISPLAY_SECONDS. Then it asks GameClass to check again
/// whether the game can start, since the game waits for it.
/// </summary>
public class ScreenLoadingClass : MonoBehaviour
{
	public static ScreenLoadingClass Obj = null;

	private const float MINIMUM_DISPLAY_SECONDS = 1f;

#pragma warning disable 0649
	[SerializeField] private Text _loadingText;
	[SerializeField] private Image _progressBar;
#pragma warning restore 0649

	private Dictionary<LoadingPhase, float> _phaseProgress = new Dictionary<LoadingPhase, float>();
	private float _progress;
	private float _shownTime;
	private bool _readyToCloseLoadingScene;

	public bool ReadyToCloseLoadingScene
	{
		get { return _readyToCloseLoadingScene; }
	}

	private void Awake()
	{
		Obj = this;
		_shownTime = Time.unscaledTime;
		foreach (LoadingPhase phase in System.Enum.GetValues(typeof(LoadingPhase)))
		{
			_phaseProgress[phase] = 0;
		}
		_loadingText.text = Loc.T("Populating the pond...", "IDS_LOADING_MESSAGE");
		_progressBar.fillAmount = 0;
		GameClass.LoadingScreenEvent += LoadingScreenEventHandler;
	}

	private void LoadingScreenEventHandler(LoadingPhase inPhase, float inProgress)
	{
		_phaseProgress[inPhase] = inProgress;

		float total = 0;
		foreach (float progress in _phaseProgress.Values)
		{
			total += progress;
		}
		_progress = total / _phaseProgress.Count;
		_progressBar.fillAmount = _progress;
	}

	private void Update()
	{
		if (!_readyToCloseLoadingScene && _progress >= 1 && Time.unscaledTime - _shownTime >= MINIMUM_DISPLAY_SECONDS)
		{
			_readyToCloseLoadingScene = true;
			if (GameClass.Obj != null)
			{
				GameClass.Obj.CheckForDataAndAssetsLoadComplete();
			}
		}
	}

	/// <summary>
	/// Called just before the loadingScreen scene is unloaded.
	/// </summary>
	public void YouAreAboutToDie()
	{
		GameClass.LoadingScreenEvent -= LoadingScreenEventHandler;
		Obj = null;
	}

	private void OnDestroy()
	{
		GameClass.LoadingScreenEvent -= LoadingScreenEventHandler;
		if (Obj == this)
		{
			Obj = null;
		}
	}
}
