using lib.utils;

/// <summary>
/// The partner the server offers the player's fish: it swims to the fish and, once beside it,
/// triggers the mating. Left alone too long, or sent away, it swims out of the pond.
/// </summary>
public class PartnerFishClass : EggFishBaseClass
{
	public const float MATING_DISTANCE = 20f;
	public const float WAIT_FOR_MATING_SECONDS = 60f;
	private const float LEAVE_DISTANCE = 1000f;

	private int _triggerFid;
	private bool _matingTriggered;
	private float _waitedSeconds;

	/// <summary>
	/// inTriggerFid is the player's fish the partner came for.
	/// </summary>
	public void Initialise(GeneticsClass inGenetics, float inX, float inY, int inTriggerFid)
	{
		Initialise(inGenetics, inX, inY);
		_triggerFid = inTriggerFid;
		_matingTriggered = false;
		_waitedSeconds = 0f;
		ChangeState(State.SWIM_TO_FISH);
	}

	public int TriggerFid
	{
		get { return _triggerFid; }
	}

	public bool MatingTriggered
	{
		get { return _matingTriggered; }
	}

	public bool HasLeft
	{
		get { return _state == State.GONE; }
	}

	/// <summary>
	/// Swims off toward a point far from the pond's centre.
	/// </summary>
	public void Leave()
	{
		Vec2 goal = new Vec2(x, y);
		float length = UnityEngine.Mathf.Max(1f, DistanceTo(0f, 0f));
		SetTarget(goal.x / length * LEAVE_DISTANCE, goal.y / length * LEAVE_DISTANCE);
		ChangeState(State.SWIM_TO_GOAL);
	}

	public override void FrameUpdate(float inElapsedSeconds, int inCurrentUpdateTick)
	{
		PondClass pond = PondClass.Obj;
		FishControlClass fish = pond != null ? pond.Fish : null;
		switch (_state)
		{
			case State.SWIM_TO_FISH:
				if (fish == null)
				{
					Leave();
					break;
				}
				_waitedSeconds += inElapsedSeconds;
				if (fish.AllowToStickOn && DistanceTo(fish.x, fish.y) <= MATING_DISTANCE)
				{
					_matingTriggered = true;
					ChangeState(State.MATING);
					pond.PartnerReachedFish(this);
				}
				else if (_waitedSeconds > WAIT_FOR_MATING_SECONDS)
				{
					pond.PartnerGaveUp(this);
				}
				else
				{
					SetTarget(fish.x, fish.y);
					SwimTowardsTarget(inElapsedSeconds, Speed);
				}
				break;
			case State.SWIM_TO_GOAL:
				if (!_hasTarget || SwimTowardsTarget(inElapsedSeconds, Speed))
				{
					ChangeState(State.GONE);
				}
				break;
		}
	}
}
