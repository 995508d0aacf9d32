/*
 * Animates named float properties of an EasyMonoBehaviour from their current values to set end
 * values over a fixed time, shaped by Common.TransitionRaw. The helper methods such as moveTo
 * queue each property with a NaN start, and advanceTime swaps that NaN for the target's live value
 * the first time it writes the property, so start values are read when the tween runs, not when it
 * is built. Activate runs a coroutine on the target that first waits out the delay and then feeds
 * clamped frame times into advanceTime until it reports the end. RunTimeReset clears the state so
 * an instance can be reused, and the constructor can register the tween with TweenComponent so it
 * is activated again when the object is re-enabled.
 */
using UnityEngine;
using System;

using lib.utils;

using System.Collections;
using System.Collections.Generic;

public class Tween
{
	// event types
	public event EventHandler OnStart;
	public event EventHandler OnUpdate;
	public event EventHandler OnRepeat;
	public event EventHandler OnComplete;
	public event EventHandler OnDeactivate;
	
	private EasyMonoBehaviour _target;
	private Common.Transitions _transition;
	/// <summary>
	/// _properties, _startValues and _endValues are parallel lists, so index i in each describes
	/// the same animated property.
	/// </summary>
	private List< string > _properties;
	private List< float > _startValues;
	private List< float > _endValues;
	
	// passed as parameter in the callback
	public object[] OnStartArgs;
	public object[] OnUpdateArgs;
	public object[] OnRepeatArgs;
	public object[] OnCompleteArgs;
	
	private float _totalTime;
	private float _currentTime;
	private float _progress;
	private float _delay;
	private float _delayElapsed;
	private Tween _nextTween;
	/// <summary>
	/// A value of 1 plays once, 0 repeats without end, and a value above 1 drops by one at each
	/// repeat.
	/// </summary>
	private int _repeatCount;
	private float _repeatDelay;
	private bool _reverse;
	/// <summary>
	/// Starts at -1 so OnStart can fire exactly once, becomes 0 when time first passes zero, and
	/// grows by one at each repeat; odd cycles play backwards when reverse is set.
	/// </summary>
	private int _currentCycle;
	private IEnumerator _coroutine;
	
	// create a new RunTime tween
	public Tween( EasyMonoBehaviour target, float time, Common.Transitions transition = Common.Transitions.LINEAR, bool resumeOnEnable = true )
	{
		RunTimeReset( target, time, transition );
		
		if ( resumeOnEnable )
		{
			TweenComponent.AddTween( target, this );
		}
	}
	
	/// <summary>
	/// Stops any running coroutine on the old target before switching targets, then returns this so
	/// calls can be chained.
	/// </summary>
	public Tween RunTimeReset( EasyMonoBehaviour target, float time, Common.Transitions transition = Common.Transitions.LINEAR )
	{
		if ( _target != null && _coroutine != null )
		{
			_target.StopCoroutine( _coroutine );
			_coroutine = null;
		}

		_target = target;
		_currentTime = 0.0f;
		// The floor keeps the ratio division away from zero, and a zero-length tween jumps to its
		// end values on its first frame.
		_totalTime = Mathf.Max(0.0001f, time);
		_progress = 0.0f;
		_delay = _delayElapsed = _repeatDelay = 0.0f;
		_reverse = false;
		_nextTween = null;
		_repeatCount = 1;
		_currentCycle = -1;
		_transition = transition;
		OnStart = OnUpdate = OnRepeat = OnComplete = null;
		
		if(_properties != null)
		{
			_properties.Clear();
		}
		else
		{
			_properties = new List<string>();
		}
		
		if(_startValues != null)
		{
			_startValues.Clear();
		}
		else
		{
			_startValues = new List<float>();
		}
		
		if(_endValues != null)
		{
			_endValues.Clear();
		}
		else
		{
			_endValues = new List<float>();
		}
		
		return this;
	}
	
	/// <summary>
	/// Returns true only once the tween has ended. Example: total 1.0, current 0.8, delta 0.5 gives
	/// restTime 0.2 and carryOverTime 0.3, and time is clamped to 1.0. If the tween repeats with no
	/// repeat delay, the recursive call applies 0.3 to the next cycle.
	/// </summary>
	private bool advanceTime(float deltaTime)
	{
		if ( deltaTime == 0.0f ) return false;
		// A finished single-run tween reports done at once without writing its values again.
		if ( _repeatCount == 1 && _currentTime >= _totalTime) return true;
		
		int i;
		
		float prevTime                = _currentTime;
		float restTime                = _totalTime - _currentTime;
		float carryOverTime           = deltaTime > restTime ? deltaTime - restTime : 0.0f;
		_currentTime                  = _currentTime + deltaTime;
		
		// During a repeat delay the time is negative, and it stays so until enough frames have
		// passed; until then nothing is written.
		if ( _currentTime <= 0.0f )   return false; // no time has passed
		if ( _currentTime > _totalTime ) _currentTime = _totalTime;
		
		// Requires all three conditions, so OnStart fires only on the first move from zero or
		// below to above zero.
		if ( _currentCycle < 0 && prevTime <= 0 && _currentTime > 0 )
		{
			_currentCycle++;
			
			// onStart
			if ( OnStart != null )
				OnStart( this, EventArgs.Empty );
		}
		
		float ratio                   = _currentTime / _totalTime;
		// In a reverse phase the easing receives 1 - ratio. For example, ratio 0.25 in cycle 1 is
		// passed in as 0.75, which sends the values back toward their starts.
		bool isReversePhase           = _reverse && ( _currentCycle % 2 == 1 );
		int numProperties             = _startValues.Count;
		
		_progress                     = Common.TransitionRaw( isReversePhase ? 1.0f - ratio : ratio, _transition);
		
		for ( i = 0; i < numProperties; i++ )
		{
			// The value is read from the target only once, so later cycles start from that same
			// captured value.
			if ( float.IsNaN( _startValues[ i ] ) )
			{
				_startValues[ i ] = GetTargetPropertyValueByName( _properties[ i ] );
			}
			
			float startValue          = _startValues[ i ];
			float endValue            = _endValues  [ i ];
			float delta               = endValue - startValue;
			// Example: start 10, end 30, progress 0.5 gives 20.
			float currentValue        = startValue + _progress * delta;
			
			SetTargetPropertyValueByName( _properties[ i ], currentValue );
		}
		
		// onUpdate
		if ( OnUpdate != null )
			OnUpdate( this, EventArgs.Empty );
		
		// the tween finished this frame
		if ( prevTime < _totalTime && _currentTime >= _totalTime )
		{
			// With repeatCount 3, the first finish lowers it to 2, the second lowers it to 1, and
			// the third finish completes, so the tween plays three times.
			if ( _repeatCount == 0 || _repeatCount > 1 )
			{
				// Setting time to minus the repeat delay makes the next cycle wait that long
				// before its time turns positive.
				_currentTime = -_repeatDelay;
				_currentCycle++;
				
				if ( _repeatCount > 1 )
					_repeatCount--;
				
				// onRepeat
				if ( OnRepeat != null )
					OnRepeat( this, EventArgs.Empty );
			}
			else
			{
				// onComplete
				if ( OnComplete != null )
					OnComplete( this, EventArgs.Empty );
				
				return true;
			}
		}
		
		// Time left over past a cycle's end is spent on the next cycle in the same frame, so
		// repeats don't lose time.
		if ( carryOverTime > 0.0f )
			return advanceTime( carryOverTime );
		else
			return false;
	}
	
	/// <summary>
	/// Unknown names read as 0, and the setter below ignores them.
	/// </summary>
	private float GetTargetPropertyValueByName( string inName )
	{
		switch ( inName )
		{
			case "x":
				return _target.x;
			
			case "y":
				return _target.y;
			
			case "scale":
				return _target.scaleXY;
				
			case "scaleX":
				return _target.scaleX;
				
			case "scaleY":
				return _target.scaleY;
				
			case "alpha":
				return _target.alpha;
				
			case "maskfill":
				return _target.maskfill;
			
			default:
				return 0.0f;
		}
	}
	
	private void SetTargetPropertyValueByName( string inName, float inValue )
	{
		switch ( inName )
		{
			case "x":
				_target.x = inValue;
				break;
			
			case "y":
				_target.y = inValue;
				break;
				
			case "scale":
				_target.scaleXY = inValue;
				break;
			
			case "scaleX":
				_target.scaleX = inValue;
				break;
			
			case "scaleY":
				_target.scaleY = inValue;
				break;

			case "alpha":
				_target.alpha = inValue;
				break;
				
			case "maskfill":
				_target.maskfill = inValue;
				break;
		}
	}
	
	public float currentTime 
	{ 
		get { return _currentTime; } 
	}
	
	public float progress 
	{ 
		get { return _progress; } 
	}
	
	public float delay 
	{ 
		get { return _delay; }
		set { _delay = value; }
	}
	
	public Tween NextTween 
	{
		get { return _nextTween; }
		set { _nextTween = value; }
	}
	
	public int repeatCount 
	{ 
		get { return _repeatCount; } 
		set { _repeatCount = value; }
	}
	
	public float repeatDelay 
	{ 
		get { return _repeatDelay; } 
		set { _repeatDelay = value; }
	}
	
	public bool reverse 
	{ 
		get { return _reverse; } 
		set { _reverse = value; }
	}
	
	public EasyMonoBehaviour Target
	{
		get { return _target; }
		set { _target = value; }
	}
	
	/// <summary>
	/// A tween set to repeat without end (count 0) never reports complete.
	/// </summary>
	public bool isComplete 
	{ 
		get { return _currentTime >= _totalTime && _repeatCount == 1; } 
	}
	
	public void scaleTo(float factor) { animate("scale", factor); }
	public void scaleX(float factor) { animate("scaleX", factor); }
	public void scaleY(float factor) { animate("scaleY", factor); }
	
	/// <summary>
	/// Queues two entries, x then y, which are written in that order each frame.
	/// </summary>
	public void moveTo(float x, float y) { animate("x", x); animate("y", y); }
	public void moveX(float x) { animate("x", x); }
	public void moveY(float y) { animate("y", y); }
	
	public void fadeTo(float alpha) { animate("alpha", alpha); }
	public void maskfillTo(float fill) { animate("maskfill", fill); }
	
	/// <summary>
	/// Each call adds a new entry, so animating one property twice writes it twice per frame and
	/// the later entry wins.
	/// </summary>
	private void animate(string property, float endValue)
	{
		if (_target == null) return;
		
		_properties.Add(property);
		_startValues.Add(float.NaN);
		_endValues.Add(endValue);
	}
	
	#region corountine & Activation
	/// <summary>
	/// Needs a target. Time and elapsed delay are not reset here, so a second Activate resumes from
	/// the current progress.
	/// </summary>
	public void Activate()
	{
		StopCoroutine();
		
		_target.StartCoroutine( _coroutine = Activate_internal() );
	}
	
	/// <summary>
	/// Stops the tween without reaching its end values or raising OnComplete; OnDeactivate lets
	/// TweenComponent drop the tween.
	/// </summary>
	public void Deactivate()
	{
		StopCoroutine();
		
		if ( OnDeactivate != null )
			OnDeactivate( this, EventArgs.Empty );
	}
	
	private void StopCoroutine()
	{
		if ( _coroutine != null )
			_target.StopCoroutine( _coroutine );
		
		_coroutine = null;
	}
	
	/// <summary>
	/// Both the delay and the tween advance by the frame time capped at Time.maximumDeltaTime.
	/// Clearing _coroutine at the end keeps a later StopCoroutine from acting on a finished
	/// routine.
	/// </summary>
	private IEnumerator Activate_internal()
	{
		// delay
		while ( _delayElapsed < _delay )
		{
			_delayElapsed += Mathf.Min( Time.deltaTime, Time.maximumDeltaTime);
			
			yield return null;
		}
		
		// run tween
		while ( !advanceTime( Mathf.Min( Time.deltaTime, Time.maximumDeltaTime ) ) )
			yield return null;
		
		_coroutine = null;
	}
	#endregion
}
