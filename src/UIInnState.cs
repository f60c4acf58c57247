/*
 * Base state with enter, update and exit hooks, plus a holder that runs them when the state is
 * swapped.
 */
using UnityEngine;

public abstract class UIInnState
{
    public virtual void OnEnter()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void OnExit()
    {
    }
}

public class UIInnStateContext<T> where T : UIInnState, new()
{
    private T state;

    public T State
    {
        get { return state; }
        // The old state exits before the new one enters; a null side is skipped, and reassigning
        // the same instance exits and re-enters it.
        set
        {
            if (state != null)
            {
                state.OnExit();
            }

            state = value;

            if (state != null)
            {
                state.OnEnter();
            }
        }
    }
}
