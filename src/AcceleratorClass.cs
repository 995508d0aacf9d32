/*
 * Eases a float toward a destination under a fixed acceleration magnitude. The motion has two
 * phases: the first accelerates one way until a switch point, and the second accelerates the other
 * way so the value arrives with zero velocity. Setup works out the phase timings from the current
 * value and velocity, so a retarget in mid-motion carries the speed on. FrameUpdate, called each
 * frame, evaluates the position from milliseconds elapsed since Setup, so the result does not
 * depend on frame rate.
 */
using UnityEngine;

public class AcceleratorClass
{
	private float mD0;
	private float mV0;
	private float mD1;
	private float mD;
	private float mDefaultAcceleration = 1.0f;
	private float mA;

	/// <summary>
	/// +1 or -1 for the first phase's acceleration direction; the second phase uses the opposite
	/// sign, and 0 means no motion.
	/// </summary>
	private float mAccelerationSign;
	
	//timing vars
	private int mStartTime;
	/// <summary>
	/// mT is the total seconds and mTM the seconds at which the phases switch; mVM and mDM are the
	/// velocity and distance covered at that switch.
	/// </summary>
	private float mT;
	private float mTM;
	
	//motion vars
	private float mVM;
	private float mDM;
	private float mV;

    private bool _arrived = true;
	
	public AcceleratorClass (float inDefaultAcceleration = 1.0f)
	{
		mDefaultAcceleration = inDefaultAcceleration;
	}
	
	/// <summary>
	/// Zeroes every value, so FrameUpdate returns 0 through its early exit until a new Setup.
	/// </summary>
	public void RunTimeReset ()
	{
		mD0 = mV0 = mD1 = mD = mA = mT = mTM = mVM = mDM = mV = mAccelerationSign = 0;
        _arrived = true;
	}
	
	public float FrameUpdate ()
    {
	    // At rest on the destination the timer is never read.
	    if (mD == mD1 && mV == 0)
	    {
            if (!_arrived)
            {
                _arrived = true;
            }
	        return mD;
	    }
	    else
	    {
	        _arrived = false;
	    }
	    
        //check the timer
		int curTime = lib.utils.Common.getTimer ();

		//time since start
		float time = (curTime - mStartTime) / 1000.0f;
		
		//check if time is valid
		if (time < 0)
        {
            //not yet time to start moving
			return mD;
		}

        //no acceleration, no need to do anything
        if (mA == 0)
			return mD;
		
		//if we are past
		if (time >= mT)
        {
            //reached destination
			mD = mD1;
			mV = 0;
			mA = 0;
		}
		else if (time <= mTM)
        {
            //motion of the first accelerating slowdown
			mD = mD0 + mV0 * time + mAccelerationSign * mA * (time * time) / 2;
			mV = mV0 + mAccelerationSign * mA * time;
		}
		else
        {
			float dTime = time - mTM;
            //motion of the second transition speedup
			mD = mD0 + mDM + mVM * dTime + 0.5f * (-mAccelerationSign * mA) * dTime * dTime;
			mV = mVM + -mAccelerationSign * mA * dTime;
		}
		
		return mD;
	}
	
	public float DefaultAcceleration
    {
        set
        {
            mDefaultAcceleration = value;
        }
        get
        {
            return mDefaultAcceleration;
        }
    }
    public float Destination
    {
        get
        {
            return mD1;
        }
    }
	/// <summary>
	/// Setting this calls Setup with the destination equal to the new value, which leaves mT at 0;
	/// the next FrameUpdate therefore snaps to the value and zeroes the velocity.
	/// </summary>
	public float LastValue
    {
		set
        {
			mD = value;
			Setup (mD, mD, mV, mDefaultAcceleration);
		}
		get
		{
			return mD;
		}
	}
	
	/// <summary>
	/// Keeps the current position and velocity, so the motion bends smoothly toward the new target.
	/// </summary>
	public void SetNewDestination (float inX1)
	{
		Setup (inX1, mD, mV, mDefaultAcceleration);
	}
	
	public void JumpTo (float inX1)
	{
		mD = inX1;
		mV = 0;

		Setup (inX1, inX1, mV, mDefaultAcceleration);
	}
	
	//calculates the timings of the trapezoidal velocity transition
	public void Setup (float inX1, float inX0, float inV0, float inA, int inDelayMillisecs = 0)
	{
		mD0 = inX0;
		mD = mD0;
		mV0 = inV0;
		mV = mV0;
		mD1 = inX1;
		mA = inA;
		mStartTime = lib.utils.Common.getTimer () + inDelayMillisecs;

		//get d
		float d = mD1 - mD0;
		//get d direction
		float dDirection = 0;
		mAccelerationSign = 0;
		if (d != 0)
			dDirection = d / Mathf.Abs (d);

		mT = mTM = mVM = mDM = 0;

		//determine the direction of the starting velocity v0 relative to d
		bool diSgnvi = ((mV0 > 0 && dDirection > 0) || (mV0 < 0 && dDirection < 0));
		if (d == 0) {
			//nothing to do, the starting value is the same as the destination
		} else if (mV0 == 0) {
			mTM = Mathf.Sqrt (Mathf.Abs (d / mA)); //time to half distance
			mT = mTM*2 ; //total time
			mAccelerationSign = (dDirection);
			mVM = mV0 + mAccelerationSign*mA*mTM; //velocity
			mDM = d / 2; //motion distance
		} else {
			float dDeceleration;
			float dStarting;
			float dToMax;
			//determine if the starting velocity v0 can reach the destination
			if (diSgnvi && Mathf.Abs (mV0) <= Mathf.Sqrt (2 * mA * Mathf.Abs (d))) {
				dToMax = dDirection * ((mV0 * mV0) / (2 * mA)); //distance traveled while reaching max speed
				mAccelerationSign = (dDirection);
				dDeceleration = d - dToMax; //distance left to traval while deceleration
				mDM = dDeceleration / 2; //distance middle

				float vInterimSquared = (mV0 * Mathf.Abs (mV0) + 2 * mA * mDM);
				mVM = vInterimSquared / Mathf.Abs (vInterimSquared) * Mathf.Sqrt (Mathf.Abs (vInterimSquared));
				
				mTM = Mathf.Abs (mVM - mV0) / mA; //time to half distance
				float dTime = Mathf.Abs (mVM) / mA; //time to go to zero

				mT = mTM + dTime; //total time

			} else {
				//if the acceleration is backwards, then it is a stopping and starting situation
				mAccelerationSign = (-mV0 / Mathf.Abs (mV0));
				float timeToStop = Mathf.Abs (mV0) / mA;//time left to continue on 
				dStarting = (mV0 * timeToStop) / 2;
				//distance to travel at end of deceleration
				dDeceleration = d - dStarting;
				//the end condition is to decelerate to zero at the end
				mDM = (dStarting + dDeceleration / 2);
				// Guards the sign division when the remaining distance is exactly zero.
				if (dDeceleration / 2 == 0) {
					mVM = 0;
				} else {
					mVM = dDeceleration / 2 / Mathf.Abs (dDeceleration / 2) * Mathf.Sqrt (Mathf.Abs (2 * mA * (dDeceleration / 2)));
				}
				
				mTM = Mathf.Abs (mVM - mV0) / mA; //time to half distance
				float dTime = Mathf.Abs (mVM) / mA; //time to go to zero
				
				mT = mTM + dTime; //total time
			}
		}
	}
	
	/// <summary>
	/// Seconds of motion, not counting any start delay passed to Setup.
	/// </summary>
	public float TimeFromSetupToDestination
    {
        get
        {
            return mT;
        }
    }
}
