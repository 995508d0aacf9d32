/// <summary>
/// A fish that comes into the pond for an egg: it swims in, swims to the player's fish, mates,
/// then swims to a goal out of the pond.
/// </summary>
public class EggFishBaseClass : FishControlClass
{
	public enum State
	{
		SWIM_TO_FISH,
		MATING,
		SWIM_TO_GOAL,
		GONE
	}

	protected State _state = State.SWIM_TO_FISH;

	public State CurrentState
	{
		get { return _state; }
	}

	public virtual void ChangeState(State inState)
	{
		_state = inState;
	}
}
