/*
 * Holds the current narration mode, which starts as AutoPlay. Every assignment is logged, even one
 * that repeats the current value.
 */
using UnityEngine;

public class NarrationManager : Singleton<NarrationManager>
{
    public enum NarrationState
    {
        AutoPlay,
        ReadForMe,
        ReadMySelf
    }

    private NarrationState _currentState;

    public NarrationState CurrentState
    {
        get { return _currentState; }
        set
        {
            _currentState = value;
            Debug.Log("NarrationManager-CurrentState:" + value);
        }
    }
}
