/*
 * Moves an object toward a target over several frames, with one AcceleratorClass per axis starting
 * from rest. Accelerate or AccelerateInUI must run before FrameUpdate. FrameUpdate steps both axes
 * until both report their Destination, then fires the completion callback. RuntimeReset
 * deactivates the object and clears that state so it can be reused.
 */
using UnityEngine;

public class AcceleratorV2 : EasyMonoBehaviour
{
    public delegate void OnAccelerate();
    public delegate void OnReachedDestination(AcceleratorV2 accelerated);

    private AcceleratorClass _acceleratorX;
    private AcceleratorClass _acceleratorY;

    private OnReachedDestination _onReachedDestination;
    private bool _reachedDestination = false;

    /// <summary>
    /// Sets the world position first, then starts each axis from the resulting local position, so
    /// under a parent the start values are in the parent's space.
    /// </summary>
    public void Accelerate(Vector2 inStart, Vector2 inTarget, float inAcceleration, OnReachedDestination inOnReachedDestination)
    {
        gameObject.SetActive(true);
        transform.position = inStart;

        // Both axes are created together on first use and reused afterwards, so checking one of
        // them is enough.
        if (_acceleratorX == null)
        {
            _acceleratorX = new AcceleratorClass(1);
            _acceleratorY = new AcceleratorClass(1);
        }
 
        _acceleratorX.Setup(inTarget.x, transform.localPosition.x, 0.0f, inAcceleration);
        _acceleratorY.Setup(inTarget.y, transform.localPosition.y, 0.0f, inAcceleration);

        _onReachedDestination = inOnReachedDestination;
        // A new target needs moving to, even when the last one was reached.
        _reachedDestination = false;
    }

    /// <summary>
    /// Same as Accelerate, except that start and target are both applied as local coordinates.
    /// </summary>
    public void AccelerateInUI(Vector2 inStart, Vector2 inTarget, float inAcceleration, OnReachedDestination inOnReachedDestination)
    {
        gameObject.SetActive(true);
     

        if (_acceleratorX == null)
        {
            _acceleratorX = new AcceleratorClass(1);
            _acceleratorY = new AcceleratorClass(1);
        }

        transform.localPosition = inStart;

        _acceleratorX.Setup(inTarget.x, inStart.x, 0.0f, inAcceleration);
        _acceleratorY.Setup(inTarget.y, inStart.y, 0.0f, inAcceleration);

        _onReachedDestination = inOnReachedDestination;
        _reachedDestination = false;
    }


    public void FrameUpdate()
    {
        if (!_reachedDestination)
        {
            x = _acceleratorX.FrameUpdate();
            y = _acceleratorY.FrameUpdate();

            // The move ends only when both axes are exactly at their destinations. The callback is
            // then cleared, so it runs once per move.
            if (x == _acceleratorX.Destination && y == _acceleratorY.Destination)
            {
                _reachedDestination = true;

                if (_onReachedDestination != null)
                {
                    _onReachedDestination(this);
                    _onReachedDestination = null;
                }
            }
        }
    }

    public void RuntimeReset()
    {
        gameObject.SetActive(false);

        // The axes are still null if no move was ever started.
        if (_acceleratorX != null)
        {
            _acceleratorX.RunTimeReset();
        }

        if (_acceleratorY != null)
        {
            _acceleratorY.RunTimeReset();
        }

        _reachedDestination = false;
        _onReachedDestination = null;
    }

}
