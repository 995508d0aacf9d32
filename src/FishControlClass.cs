using UnityEngine;
using lib.utils;

/// <summary>
/// A koi swimming in the pond: it turns toward its target and swims there at its speed, which the
/// prey it has eaten may raise for a while (Effects). The pond sets the target from the player's
/// taps or the nearest prey; the mating wheel drives it through RemoteFrameUpdate.
/// </summary>
public class FishControlClass : EasyMonoBehaviour
{
	private const float ARRIVED_DISTANCE = 1f;

	protected GeneticsClass _genetics;
	protected readonly Vec2 _target = new Vec2(0f, 0f);
	protected bool _hasTarget;
	private bool _allowToStickOn = true;
	private readonly EffectsClass _effects = new EffectsClass();

	/// <summary>
	/// Places the fish and colours it after its genetics.
	/// </summary>
	public virtual void Initialise(GeneticsClass inGenetics, float inX, float inY)
	{
		_genetics = inGenetics;
		SetXY(inX, inY);
		_hasTarget = false;
		SpriteRenderer body = GetComponent<SpriteRenderer>();
		if (body == null)
		{
			body = gameObject.AddComponent<SpriteRenderer>();
		}
		body.color = inGenetics.BaseColour;
	}

	public GeneticsClass Genetics
	{
		get { return _genetics; }
	}

	/// <summary>
	/// Whether a partner may join the fish; off while it mates.
	/// </summary>
	public bool AllowToStickOn
	{
		get { return _allowToStickOn; }
		set { _allowToStickOn = value; }
	}

	public EffectsClass Effects
	{
		get { return _effects; }
	}

	/// <summary>
	/// Pond units a second: the speed stat, raised by the prey effects running.
	/// </summary>
	public float Speed
	{
		get { return _genetics.SpeedStat * (1f + _effects.CombinedEffect.speed); }
	}

	public bool HasTarget
	{
		get { return _hasTarget; }
	}

	public void SetTarget(float inX, float inY)
	{
		_target.Set(inX, inY);
		_hasTarget = true;
	}

	public void ResetTarget()
	{
		_hasTarget = false;
	}

	public float DistanceTo(float inX, float inY)
	{
		float dx = inX - x;
		float dy = inY - y;
		return Mathf.Sqrt(dx * dx + dy * dy);
	}

	public virtual void FrameUpdate(float inElapsedSeconds, int inCurrentUpdateTick)
	{
		_effects.CheckEffectExpiry(inCurrentUpdateTick);
		if (_hasTarget)
		{
			SwimTowardsTarget(inElapsedSeconds, Speed);
		}
	}

	/// <summary>
	/// A frame driven from outside: with inSetTarget the fish takes inTarget as its target; a speed
	/// below 0 means its own.
	/// </summary>
	public virtual void RemoteFrameUpdate(float inElapsedSeconds, int inCurrentUpdateTick, Vec2 inTarget, bool inSetTarget, float inSpeed)
	{
		_effects.CheckEffectExpiry(inCurrentUpdateTick);
		if (inSetTarget && inTarget != null)
		{
			SetTarget(inTarget.x, inTarget.y);
		}
		if (_hasTarget)
		{
			SwimTowardsTarget(inElapsedSeconds, inSpeed < 0f ? Speed : inSpeed);
		}
	}

	/// <summary>
	/// True once the target is reached, which also clears it.
	/// </summary>
	protected bool SwimTowardsTarget(float inElapsedSeconds, float inSpeed)
	{
		float dx = _target.x - x;
		float dy = _target.y - y;
		float distance = Mathf.Sqrt(dx * dx + dy * dy);
		float step = inSpeed * inElapsedSeconds;
		if (distance <= Mathf.Max(step, ARRIVED_DISTANCE))
		{
			SetXY(_target.x, _target.y);
			_hasTarget = false;
			return true;
		}
		SetXY(x + dx / distance * step, y + dy / distance * step);
		rotationRadians = Mathf.Atan2(dy, dx);
		return false;
	}
}
