using UnityEngine;
using lib.locale;
using lib.utils;

/// <summary>
/// The main pond: the player's current koi swims in it and eats prey toward its gem recipe, a
/// partner the server offers swims to it and mates, the egg they yield is launched and offered, and
/// an egg being hatched cracks open here. Its camera follows the fish (or the mating), and zooms in
/// while they mate. GameClass starts it (StartGame) and runs it every frame (FrameUpdate) unless
/// it is paused.
/// </summary>
public class PondClass : MonoBehaviour
{
	public delegate void EggHatchedHandler(int inPatternIndex);

	/// <summary>
	/// Raised with the pattern of each koi hatched in the pond.
	/// </summary>
	public static event EggHatchedHandler OnEggHatched;

	public static PondClass Obj = null;

	private static bool _paused;

	public const float PARTNER_START_DISTANCE = 150f;
	private const int PARTNER_PATTERNS = 4;

	/// <summary>
	/// Where the pond is looked at from: Center in pond units and Zoom (1 is normal, more is
	/// closer). The environment is placed after it every frame.
	/// </summary>
	public class PondCameraClass
	{
		public float Zoom = 1f;
		public readonly Vec2 Center = new Vec2(0f, 0f);
	}

#pragma warning disable 0649
	[SerializeField] private GameObject _environment;
	[SerializeField] private ClickTapClass _clickTap;
	[SerializeField] private ParticleSystem _bubbleParticles;
#pragma warning restore 0649

	private readonly PondCameraClass _pondCamera = new PondCameraClass();
	private readonly BubblesManagerClass _bubbles = new BubblesManagerClass();
	private FishControlClass _fish;
	private PartnerFishClass _partnerFish;
	private EggClass _egg;
	private MatingWheelClass _matingWheel;
	private bool _fid0NeverSpurnedOrMated = true;
	private int _lastTick = -1;

	public static bool Paused
	{
		get { return _paused; }
		set { _paused = value; }
	}

	/// <summary>
	/// The pond may run again once nothing waits for the server and no popup is over it.
	/// </summary>
	public static bool CanUnpausePond
	{
		get
		{
			GameController controller = GameController.Obj;
			return controller != null && !AlertManager.IsWaitingForServer && !(controller.screenNavigator.activeScreen is PopupBaseClass);
		}
	}

	private void Awake()
	{
		Obj = this;
		_clickTap.transform.SetParent(_environment.transform, false);
		// The bubbles drift around the fish in pond units, so they move with the environment.
		_bubbleParticles.transform.SetParent(_environment.transform, false);
		_bubbles.Initialise(_bubbleParticles);
	}

	private void OnDestroy()
	{
		if (Obj == this)
		{
			Obj = null;
			_paused = false;
		}
	}

	public FishControlClass Fish
	{
		get { return _fish; }
	}

	public PartnerFishClass PartnerFish
	{
		get { return _partnerFish; }
	}

	/// <summary>
	/// The egg in the pond; replacing it, or setting null, takes the old one away.
	/// </summary>
	public EggClass Egg
	{
		get { return _egg; }
		set
		{
			if (_egg != null && _egg != value)
			{
				Destroy(_egg.gameObject);
			}
			_egg = value;
		}
	}

	public ClickTapClass ClickTap
	{
		get { return _clickTap; }
	}

	public PondCameraClass PondCamera
	{
		get { return _pondCamera; }
	}

	public GameObject Environment
	{
		get { return _environment; }
	}

	public PondHeaderClass Header
	{
		get { return ScreenPondClass.Obj.header; }
	}

	/// <summary>
	/// The portal level after which a koi ascends: the number of levels GemsData has.
	/// </summary>
	public int NumPortalsToAscend
	{
		get { return GameClass.Obj.GemsData.Count; }
	}

	public bool Fid0NeverSpurnedOrMated
	{
		get { return _fid0NeverSpurnedOrMated; }
		set { _fid0NeverSpurnedOrMated = value; }
	}

	/// <summary>
	/// Puts the player's current koi in an otherwise empty pond and starts its session of play.
	/// Runs at every game start and refresh.
	/// </summary>
	public void StartGame()
	{
		GameDataClass gameData = GameClass.Obj.GameData;
		gameData.UpdateCurrentFishIfNone();
		GeneticsClass genetics = gameData.CurrentPondFish;

		DestroyMatingWheel();
		DestroyPartnerFish();
		Egg = null;
		if (TreasureManagerClass.Obj != null)
		{
			TreasureManagerClass.Obj.UnclaimedTreasure = null;
		}

		if (genetics == null)
		{
			if (_fish != null)
			{
				Destroy(_fish.gameObject);
				_fish = null;
			}
			return;
		}

		if (_fish == null)
		{
			_fish = MakeFishObject<FishControlClass>("Fish");
		}
		_fish.Initialise(genetics, 0f, 0f);
		_fish.AllowToStickOn = true;
		if (genetics.Session == null || genetics.Session.IsCompleted)
		{
			// Actions queued before the pond started (a sign-in's id) keep their own session, closed
			// here so that the koi's session follows it.
			gameData.CloseLatestSession();
			genetics.StartNewSession();
		}
		_pondCamera.Zoom = 1f;
		_pondCamera.Center.Set(_fish.x, _fish.y);
		_clickTap.Hide();
	}

	public void FrameUpdate()
	{
		int tick = Common.getTimer();
		float elapsedSeconds = _lastTick < 0 ? 0f : (tick - _lastTick) / 1000f;
		_lastTick = tick;

		if (_paused || _fish == null)
		{
			return;
		}
		float fishX = _fish.x;
		float fishY = _fish.y;

		if (_matingWheel != null)
		{
			_matingWheel.FrameUpdate(elapsedSeconds, tick);
		}
		else
		{
			if (!_fish.HasTarget)
			{
				float preyX;
				float preyY;
				if (PreyManagerClass.FindNearestPrey(_fish.x, _fish.y, out preyX, out preyY))
				{
					_fish.SetTarget(preyX, preyY);
				}
			}
			_fish.FrameUpdate(elapsedSeconds, tick);
			PreyManagerClass.FrameUpdate(elapsedSeconds, tick);
			if (TreasureManagerClass.Obj != null)
			{
				TreasureManagerClass.Obj.FrameUpdate(this);
			}
			if (_partnerFish != null)
			{
				_partnerFish.FrameUpdate(elapsedSeconds, tick);
				if (_partnerFish != null && _partnerFish.HasLeft)
				{
					DestroyPartnerFish();
				}
			}
			_pondCamera.Center.Set(_fish.x, _fish.y);
		}
		_bubbles.FrameUpdate(_fish.x, _fish.y, _fish.x - fishX, _fish.y - fishY);

		if (_egg != null)
		{
			_egg.FrameUpdate();
		}
		_clickTap.FrameUpdate(tick);

		_environment.transform.localScale = new Vector3(_pondCamera.Zoom, _pondCamera.Zoom, 1f);
		_environment.transform.localPosition = new Vector3(-_pondCamera.Center.x * _pondCamera.Zoom, -_pondCamera.Center.y * _pondCamera.Zoom, 0f);
	}

	/// <summary>
	/// A finger on the water at this point (pond units from the screen's centre): the fish swims
	/// there, unless it is mating.
	/// </summary>
	public void TouchAt(Vector2 inScreenPondPosition)
	{
		if (_fish == null || _matingWheel != null)
		{
			return;
		}
		float x = _pondCamera.Center.x + inScreenPondPosition.x / _pondCamera.Zoom;
		float y = _pondCamera.Center.y + inScreenPondPosition.y / _pondCamera.Zoom;
		_fish.SetTarget(x, y);
		_clickTap.Show(x, y);
	}

	/// <summary>
	/// The fish ate a prey: its recipe and its session hear of it, and it gains experience.
	/// </summary>
	public void PreyEaten(int inPreyId)
	{
		GeneticsClass genetics = _fish.Genetics;
		GemProgressDataClass gems = genetics.Gems;
		if (gems.Ready)
		{
			bool first;
			int row;
			int accumulated;
			gems.OnPreyEaten(inPreyId, out first, out row, out accumulated);
		}
		genetics.Xp++;
		GameClass.Obj.GameData.CurrentSession.AddPreyEaten(inPreyId);
	}

	/// <summary>
	/// The server offers a partner to the fish inFid, coming from "left", "right", "top" or
	/// "bottom". False, so the server is told no, unless that fish is in the pond with no partner,
	/// mating or egg about.
	/// </summary>
	public bool TryAddPartnerFish(string inPosition, int inFid)
	{
		if (_fish == null || _fish.Genetics.Fid != inFid || _partnerFish != null || _matingWheel != null || _egg != null)
		{
			return false;
		}
		float dx = 0f;
		float dy = 0f;
		switch (inPosition)
		{
			case "left": dx = -PARTNER_START_DISTANCE; break;
			case "right": dx = PARTNER_START_DISTANCE; break;
			case "top": dy = PARTNER_START_DISTANCE; break;
			default: dy = -PARTNER_START_DISTANCE; break;
		}
		GeneticsClass partnerGenetics = new GeneticsClass();
		partnerGenetics.InitialiseFromSkin(Random.Range(0, PARTNER_PATTERNS), Random.Range(0, GeneticsClass.NUMBER_BASE_COLOR), Random.Range(0, GeneticsClass.NUMBER_SPOT_COLOR));
		_partnerFish = MakeFishObject<PartnerFishClass>("PartnerFish");
		_partnerFish.Initialise(partnerGenetics, _fish.x + dx, _fish.y + dy, inFid);
		return true;
	}

	/// <summary>
	/// The server would offer a partner, but the egg list is full.
	/// </summary>
	public void DoNotAddPartnerFishBecauseEggSlotsAreFull()
	{
		ScreenPondClass.Obj.TextRiser.Display(Loc.T("Your egg list is full. Hatch or release eggs so your koi can find a partner.", "IDS_EGG_SLOTS_FULL_NO_PARTNER"));
	}

	/// <summary>
	/// Sends away a partner that has not mated; the server hears it was spurned.
	/// </summary>
	public void RemovePartnerFish()
	{
		if (_partnerFish != null && !_partnerFish.MatingTriggered)
		{
			GameClass.Obj.SpurnPartnerFor(_partnerFish.TriggerFid);
			DestroyPartnerFish();
		}
	}

	/// <summary>
	/// The partner reached the fish: the server is told at once (MATE|fid) so the egg can come
	/// while they circle, and the mating wheel starts.
	/// </summary>
	public void PartnerReachedFish(PartnerFishClass inPartnerFish)
	{
		int fid = inPartnerFish.TriggerFid;
		if (fid == 0 && _fid0NeverSpurnedOrMated)
		{
			GameClass.Obj.AnalyticsTrackFTUE("fid0_spurn_or_mate", GameClass.Obj.ServerTimeNow - GameClass.Obj.GameData.UserCreatedTime);
		}
		_fid0NeverSpurnedOrMated = false;

		float centerX = (_fish.x + inPartnerFish.x) * 0.5f;
		float centerY = (_fish.y + inPartnerFish.y) * 0.5f;
		_matingWheel = new MatingWheelClass(this, centerX, centerY, _fish, inPartnerFish);
		_pondCamera.Center.Set(centerX, centerY);

		PondSessionClass session = GameClass.Obj.GameData.CurrentSession;
		session.AddAction("MATE|" + fid);
		session.deliveryType = ServerInterfaceClass.DeliveryType.Guaranteed;
		GameClass.Obj.CommunicationsTickHandler();
	}

	/// <summary>
	/// The partner waited too long: it is spurned and swims off.
	/// </summary>
	public void PartnerGaveUp(PartnerFishClass inPartnerFish)
	{
		GameClass.Obj.SpurnPartnerFor(inPartnerFish.TriggerFid);
		inPartnerFish.Leave();
	}

	/// <summary>
	/// The server's egg from the mating; false when there is no mating to take it.
	/// </summary>
	public bool SpawnEggs(EggDataClass inEggData)
	{
		return _matingWheel != null && _matingWheel.SpawnEggs(inEggData);
	}

	public void StopMating()
	{
		EndMating();
	}

	/// <summary>
	/// Ends the mating scene, if any, and looks at the fish again.
	/// </summary>
	public void DestroyMatingWheelAndPositionPond()
	{
		EndMating();
		if (_fish != null)
		{
			_pondCamera.Center.Set(_fish.x, _fish.y);
		}
	}

	/// <summary>
	/// The level-unlock popup closed with the portal crafted: it opens.
	/// </summary>
	public void GemPortalCreated()
	{
		if (_fish != null && !_fish.Genetics.Gems.PortalOpened)
		{
			_fish.Genetics.Gems.SetPortalOpened();
			AudioClass.Play("Zen_SFX_Portal_Open");
		}
	}

	/// <summary>
	/// The current fish's gem progress was replaced by the server's; the prey follow its recipe.
	/// </summary>
	public void GemDataReinitialised()
	{
		PreyManagerClass.InitialisePreyPools(this);
	}

	/// <summary>
	/// Called by the egg when a koi has hatched from it.
	/// </summary>
	public static void EggHatched(GeneticsClass inGenetics)
	{
		if (OnEggHatched != null)
		{
			OnEggHatched(inGenetics.SkinPatternIndex);
		}
	}

	private void EndMating()
	{
		DestroyMatingWheel();
		_pondCamera.Zoom = 1f;
		if (_fish != null)
		{
			_fish.AllowToStickOn = true;
			_fish.ResetTarget();
		}
		if (_partnerFish != null && _partnerFish.CurrentState != EggFishBaseClass.State.SWIM_TO_GOAL)
		{
			_partnerFish.Leave();
		}
	}

	private void DestroyMatingWheel()
	{
		if (_matingWheel != null)
		{
			_matingWheel.Dispose();
			_matingWheel = null;
		}
	}

	private void DestroyPartnerFish()
	{
		if (_partnerFish != null)
		{
			Destroy(_partnerFish.gameObject);
			_partnerFish = null;
		}
	}

	private T MakeFishObject<T>(string inName) where T : FishControlClass
	{
		GameObject fishObject = new GameObject(inName);
		fishObject.transform.SetParent(_environment.transform, false);
		return fishObject.AddComponent<T>();
	}
}
