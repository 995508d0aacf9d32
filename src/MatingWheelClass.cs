/*
 * Runs a mating sequence between a fish and a partner. Each FrameUpdate spins both fish at
 * opposite ends of a 45-unit circle, while seconds since the first tick drive a camera zoom in to
 * 1.5, a yield-egg animation, the egg launch and a zoom back out. The egg comes from SpawnEggs or,
 * when the first fish is a PartnerFishClass, from the animation's midpoint. After the stop time
 * the partner swims off; then, after a further delay, the pond is told to stop mating, with an
 * alert first if no egg arrived. The yield animation is static, shared by all wheels until
 * Dispose.
 */
using lib.locale;
using lib.utils;
using System;
using UnityEngine;

public class MatingWheelClass
{
	private FishControlClass _fish1;

	private PartnerFishClass _partnerFish;

	private float _radius;

	private float _speed;

	private float _currentRotation;

	private Vec2 _v;

	private Vec2 _p1;

	private Vec2 _p2;

	private Vec2 _center;

	/// <summary>
	/// Zero means not started; the first FrameUpdate stores its tick here.
	/// </summary>
	private int _startTick;

	private float _lastDuration;

	private bool _eggArrivedFlag;

	private int _eggArrivedTick;

	private EggClass _egg;

	private int _numberOfEggsSpawned;

	private const float MAX_MATING_TIME = 16.1f;

	private bool _postMating;

	private bool _matingStopped;

	private PondClass _pond;

	/// <summary>
	/// Moves to the end of the zoom-out window once an egg launches.
	/// </summary>
	private float _stopMatingTime = 16.1f;

	private float _zoomInStart = 1f;

	private float _startYieldEggAnimation = 5f;

	private float _zoomInStop = 6f;

	/// <summary>
	/// Set in the constructor: zoom out ends 2 s after the stop time (18.1 s) and starts 5 s before
	/// that (13.1 s).
	/// </summary>
	private float _zoomOutStop;

	private float _zoomOutStart;

	private float _postMatingDelay = 2f;

	private static YieldEggAnimationClass _yieldEggAnimation;

	public bool PostMating
	{
		get
		{
			return _postMating;
		}
	}

	public bool MatingStopped
	{
		get
		{
			return _matingStopped;
		}
	}

	public Vec2 Position
	{
		get
		{
			return _center;
		}
	}

	private bool YieldEggAnimationIsPlaying
	{
		get
		{
			return _yieldEggAnimation.IsPlaying;
		}
	}

	public MatingWheelClass(PondClass inPond, float inCenterX, float inCenterY, FishControlClass inFish1, PartnerFishClass inPartnerFish)
	{
		_zoomOutStop = _stopMatingTime + _postMatingDelay;
		_zoomOutStart = _zoomOutStop - 5f;
		_pond = inPond;
		_fish1 = inFish1;
		_fish1.AllowToStickOn = false;
		_partnerFish = inPartnerFish;
		_radius = 45f;
		// π/20 radians per second, one full turn every 40 seconds.
		_speed = (float)Math.PI / 20f;
		_currentRotation = 0f;
		_v = new Vec2(0f, 0f);
		_center = new Vec2(inCenterX, inCenterY);
		_p1 = new Vec2(inCenterX, inCenterY);
		_p2 = new Vec2(inCenterX, inCenterY);
		_numberOfEggsSpawned = 0;
		inPond.ClickTap.Hide();
		InitYieldEggAnimation();
	}

	/// <summary>
	/// Once post-mating has begun, the data is ignored and false is returned.
	/// </summary>
	public bool SpawnEggs(EggDataClass inEggData)
	{
		if (!_postMating)
		{
			_egg = PrefabInstantiator.Obj.MakeEggForScene().GetComponent<EggClass>();
			_egg.scaleXY = 0.58f;
			_egg.Initialise(inEggData, EggClass.EggMode.INCUBATING);
			_eggArrivedFlag = true;
		}
		return !_postMating;
	}

	public void FrameUpdate(float inElapsedSeconds, int inCurrentUpdateTick)
	{
		if (_startTick == 0)
		{
			_startTick = inCurrentUpdateTick;
		}
		if (_eggArrivedTick == 0 && _eggArrivedFlag)
		{
			_eggArrivedTick = inCurrentUpdateTick;
		}
		// Ticks are treated as milliseconds.
		float matingSeconds = (inCurrentUpdateTick - _startTick) / 1000f;
		float eggArrivedSeconds = (!_eggArrivedFlag) ? 0f : ((inCurrentUpdateTick - _eggArrivedTick) / 1000f);
		_currentRotation += _speed * inElapsedSeconds;
		// The offset is (0, radius) rotated by the current angle; p1 and p2 mirror it across the
		// centre so the fish stay opposite each other.
		_v.Set(0f, _radius).rotate(_currentRotation);
		float previousX = _p1.x;
		float previousY = _p1.y;
		_p1.Set(_center.x + _v.x, _center.y + _v.y);
		_p2.Set(_center.x - _v.x, _center.y - _v.y);
		float deltaX = _p1.x - previousX;
		float deltaY = _p1.y - previousY;
		float swimSpeed = Mathf.Sqrt(deltaX * deltaX + deltaY * deltaY) / inElapsedSeconds;
		swimSpeed = _fish1.Genetics.SpeedStat * 0.8f;
		if (!_postMating)
		{
			_fish1.RemoteFrameUpdate(inElapsedSeconds, inCurrentUpdateTick, _p1, true, swimSpeed);
			_partnerFish.RemoteFrameUpdate(inElapsedSeconds, inCurrentUpdateTick, _p2, true, swimSpeed);
		}
		else
		{
			_fish1.FrameUpdate(inElapsedSeconds, inCurrentUpdateTick);
			_partnerFish.RemoteFrameUpdate(inElapsedSeconds, inCurrentUpdateTick, null, false, -1f);
		}
		float zoomProgress;
		if (matingSeconds < _stopMatingTime)
		{
			if (matingSeconds > _zoomInStart && matingSeconds < _zoomInStop)
			{
				// Zoom rises linearly from 1 to 1.5 between seconds 1 and 6; e.g. at 3.5 s
				// progress is 0.5 and zoom is 1.25.
				zoomProgress = (matingSeconds - _zoomInStart) / (_zoomInStop - _zoomInStart);
				float zoom = 1f + 0.5f * zoomProgress;
				PondClass.Obj.PondCamera.Zoom = zoom;
			}
			// This fires only on the first frame past 5 s, because the previous frame's time must
			// still be at or below 5.
			if (matingSeconds > _startYieldEggAnimation && _lastDuration <= _startYieldEggAnimation && !StartYieldEggAnimation())
			{
				GameClass.HandleError("StartYieldEggAnimation wouldn't play()", !(_fish1 is PartnerFishClass));
			}
			// The egg launches once, at least 0.1 s after it arrived and only after the zoom-in
			// has ended.
			if (matingSeconds > _zoomInStop && _eggArrivedFlag && eggArrivedSeconds > 0.1 && _numberOfEggsSpawned == 0)
			{
				if (_fish1 is PartnerFishClass)
				{
					EggDataClass eggData = new EggDataClass(-1, _fish1.Genetics, _partnerFish.Genetics, GameClass.Obj.ServerTimeNow);
					_egg = PrefabInstantiator.Obj.MakeEggForScene().GetComponent<EggClass>();
					_egg.scaleXY = 0.58f;
					_egg.Initialise(eggData, EggClass.EggMode.GAME_INTRO_SEQUENCE);
				}
				_egg.LaunchNewEgg(_pond, _fish1, _partnerFish);
				_numberOfEggsSpawned++;
				// The zoom-out window is moved to start now and keep its 5 s length, and the stop
				// time is set to its end; e.g. a launch at 7 s gives a zoom-out from 7 to 12 s and
				// a stop at 12 s.
				_zoomOutStop = matingSeconds + _zoomOutStop - _zoomOutStart;
				_zoomOutStart = matingSeconds;
				_stopMatingTime = _zoomOutStop;
			}
		}
		else if (!_postMating)
		{
			_postMating = true;
			_fish1.AllowToStickOn = true;
			// The partner targets a point 1000 units from the origin at a random angle.
			_p2.Set(0f, 1000f).rotate((float)Math.PI * 2f * UnityEngine.Random.value);
			_partnerFish.RemoteFrameUpdate(inElapsedSeconds, inCurrentUpdateTick, _p2, true, -1f);
			_fish1.ResetTarget();
			// When the first fish is a PartnerFishClass, the pond is stopped here, without the
			// post-mating delay.
			if (_fish1 is PartnerFishClass)
			{
				((PartnerFishClass)_fish1).ChangeState(EggFishBaseClass.State.SWIM_TO_GOAL);
				_partnerFish.ChangeState(EggFishBaseClass.State.SWIM_TO_GOAL);
				PondClass.Obj.PondCamera.Zoom = 1f;
				_pond.StopMating();
			}
		}
		else if (matingSeconds > _stopMatingTime + _postMatingDelay && !_matingStopped)
		{
			_matingStopped = true;
			if (!_eggArrivedFlag)
			{
				AlertManager.ShowAlertOk(Loc.T("To get a new egg, you must have an active internet connection. Your egg will be available when your connection is restored.", "IDS_EGG_NEVER_CAME_BODY"), Loc.T("Connection Lost", "IDS_EGG_NEVER_CAME_TITLE"), AlertClass.Type.ALERT_WARNING, EggNeverArrivedHandler);
			}
			else
			{
				PondClass.Obj.PondCamera.Zoom = 1f;
				_pond.StopMating();
			}
		}
		// Zoom falls from 1.5 back to 1 across the zoom-out window, and is set to 1 once that
		// window has passed.
		if (PondClass.Obj.PondCamera.Zoom != 1.0 && matingSeconds > _zoomOutStart && matingSeconds < _zoomOutStop)
		{
			zoomProgress = (matingSeconds - _zoomOutStart) / (_zoomOutStop - _zoomOutStart);
			float zoom = 1.5f - 0.5f * zoomProgress;
			PondClass.Obj.PondCamera.Zoom = zoom;
		}
		else if (matingSeconds >= _zoomOutStop)
		{
			PondClass.Obj.PondCamera.Zoom = 1f;
		}
		// Stored so the next frame can detect crossing the animation start time.
		_lastDuration = matingSeconds;
	}

	private void EggNeverArrivedHandler()
	{
		PondClass.Obj.PondCamera.Zoom = 1f;
		_pond.StopMating();
	}

	private void InitYieldEggAnimation()
	{
		if (_yieldEggAnimation == null)
		{
			_yieldEggAnimation = YieldEggAnimationClass.Make(YieldEggAnimationMidPoint, YieldEggAnimationEndPoint);
		}
	}

	private bool StartYieldEggAnimation()
	{
		_yieldEggAnimation.transform.SetParent(_pond.Environment.transform);
		_yieldEggAnimation.Easy.SetXY(_pond.PondCamera.Center.x, _pond.PondCamera.Center.y);
		return _yieldEggAnimation.Play();
	}

	/// <summary>
	/// The midpoint counts as egg arrival only when the first fish is a PartnerFishClass; otherwise
	/// SpawnEggs sets the flag.
	/// </summary>
	private void YieldEggAnimationMidPoint(object sender, EventArgs e)
	{
		if (_fish1 is PartnerFishClass)
		{
			_eggArrivedFlag = true;
		}
	}

	public void YieldEggAnimationEndPoint(object sender, EventArgs e)
	{
		_yieldEggAnimation.transform.SetParent(null);
	}

	/// <summary>
	/// Destroys the shared animation and clears it, so the next wheel makes a new one.
	/// </summary>
	public void Dispose()
	{
		UnityEngine.Object.Destroy(_yieldEggAnimation.gameObject);
		_yieldEggAnimation = null;
	}
}
