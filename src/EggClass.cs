using UnityEngine;

/// <summary>
/// An egg shown in the pond or in a popup. A new egg from mating (INCUBATING) is launched up out of
/// the mating circle and then offered in the new-egg popup; an egg being hatched (HATCH_TO_FISH)
/// is launched into the middle of the pond and waits there for the server's hatch, then cracks
/// open; the intro egg (GAME_INTRO_SEQUENCE) only flies up and goes. Its FrameUpdate runs the
/// animation.
/// </summary>
public class EggClass : EasyMonoBehaviour
{
	public enum EggMode
	{
		INCUBATING,
		HATCH_TO_FISH,
		GAME_INTRO_SEQUENCE
	}

	private enum Phase
	{
		IDLE,
		LAUNCHING,
		WAITING_TO_HATCH,
		HATCHING,
		DONE
	}

	public const float LAUNCH_SECONDS = 1f;
	public const float HATCH_SECONDS = 1.5f;
	private const float LAUNCH_RISE = 60f;

	private EggDataClass _data;
	private EggMode _mode;
	private Phase _phase = Phase.IDLE;
	private float _phaseSeconds;
	private float _launchStartY;
	private float _launchStartScale;
	private PondClass _pond;
	private GeneticsClass _hatchedGenetics;

	/// <summary>
	/// The collection news of the hatched fish (GameClass.AddNewFishToSlots), shown once it is out.
	/// </summary>
	public int EggCollectionEventType { get; set; }

	public void Initialise(EggDataClass inEggData, EggMode inMode)
	{
		_data = inEggData;
		_mode = inMode;
		_phase = Phase.IDLE;
		_hatchedGenetics = null;
		EggCollectionEventType = GameDataClass.COLLECTION_NONE;
	}

	public EggMode Mode
	{
		get { return _mode; }
	}

	/// <summary>
	/// The server's id of the egg.
	/// </summary>
	public int Id
	{
		get { return _data != null ? _data.Egid : -1; }
	}

	/// <summary>
	/// Sends the egg off as its mode says and makes it the pond's egg; the fish are those of the
	/// mating it came from, when it came from one.
	/// </summary>
	public void LaunchNewEgg(PondClass inPond, FishControlClass inFish1 = null, PartnerFishClass inPartnerFish = null)
	{
		_pond = inPond;
		inPond.Egg = this;
		gameObject.SetActive(true);
		alpha = 1f;
		if (_mode == EggMode.HATCH_TO_FISH)
		{
			SetXY(inPond.PondCamera.Center.x, inPond.PondCamera.Center.y);
			scaleXY = 1f;
			_phase = Phase.WAITING_TO_HATCH;
		}
		else
		{
			if (inFish1 != null && inPartnerFish != null)
			{
				SetXY((inFish1.x + inPartnerFish.x) * 0.5f, (inFish1.y + inPartnerFish.y) * 0.5f);
			}
			_launchStartY = y;
			_launchStartScale = scaleXY;
			_phase = Phase.LAUNCHING;
		}
		_phaseSeconds = 0f;
	}

	/// <summary>
	/// The server has hatched the egg into this fish; it cracks open.
	/// </summary>
	public void Hatch(GeneticsClass inGenetics)
	{
		_hatchedGenetics = inGenetics;
		_phase = Phase.HATCHING;
		_phaseSeconds = 0f;
		AudioClass.Play("Zen_SFX_Egg_Hatch");
	}

	public void FrameUpdate()
	{
		_phaseSeconds += Time.deltaTime;
		switch (_phase)
		{
			case Phase.LAUNCHING:
				float progress = Mathf.Clamp01(_phaseSeconds / LAUNCH_SECONDS);
				y = _launchStartY + LAUNCH_RISE * progress;
				scaleXY = Mathf.Lerp(_launchStartScale, 1f, progress);
				if (progress >= 1f)
				{
					LaunchComplete();
				}
				break;
			case Phase.HATCHING:
				scaleXY = 1f + 0.2f * Mathf.Sin(Mathf.Clamp01(_phaseSeconds / HATCH_SECONDS) * Mathf.PI);
				if (_phaseSeconds >= HATCH_SECONDS)
				{
					HatchComplete();
				}
				break;
		}
	}

	private void LaunchComplete()
	{
		_phase = Phase.DONE;
		if (_mode == EggMode.INCUBATING)
		{
			// The popup shows the egg from here on; the pond's stays hidden until the player chooses.
			alpha = 0f;
			GameController.Obj.GetPopup<PopupNewEggClass>().Show();
		}
		else
		{
			_pond.Egg = null;
		}
	}

	private void HatchComplete()
	{
		_phase = Phase.DONE;
		GameClass game = GameClass.Obj;
		if (_data != null)
		{
			game.GameData.DeleteEgg(_data.Egid);
		}
		if (_hatchedGenetics != null)
		{
			if (EggCollectionEventType != GameDataClass.COLLECTION_NONE)
			{
				game.DisplayFishCollectionEvent(EggCollectionEventType, _hatchedGenetics.SkinPatternIndex, _hatchedGenetics.ColourSpotIndex, _hatchedGenetics.ColourBaseIndex);
				// A completed collection also opens its rewards, as for a bought fish.
				if (EggCollectionEventType == GameDataClass.COLLECTION_PATTERN_COMMON_COMPLETE || EggCollectionEventType == GameDataClass.COLLECTION_PATTERN_RARE_COMPLETE)
				{
					PopupRewardsClass popupRewards = GameController.Obj.GetPopup<PopupRewardsClass>();
					popupRewards.CreateAndSetFishCollectionCompleteContext(_hatchedGenetics);
					popupRewards.Show();
				}
			}
			PondClass.EggHatched(_hatchedGenetics);
		}
		if (_pond != null && _pond.Egg == this)
		{
			_pond.Egg = null;
		}
	}
}
