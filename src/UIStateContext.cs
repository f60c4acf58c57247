/*
 * Holds one current state and switches it, calling exit on the old state before enter on the new
 * one; each is told about the other.
 */
using UnityEngine;

/// <summary>
/// UIの状態をつかさどるクラス
/// </summary>

public class UIStateContext<T> where T : IState
{
    private T m_CurrentState;

    public T CurrentState
    {
        get { return this.m_CurrentState; }
        set { SetState(value); }
    }
    
    public virtual void SetState(T state)
    {
        if (this.m_CurrentState != null)
        {
            this.m_CurrentState.OnExit(state);
        }

        T prevState = this.m_CurrentState;
        this.m_CurrentState = state;

        if (this.m_CurrentState != null)
        {
            this.m_CurrentState.OnEnter(prevState);
        }
    }

    public virtual void Update()
    {
        if (CurrentState != null)
        {
            // A state asks for a change by returning another state, while null or itself keeps the
            // current one; the returned IState must be a T for the cast below.
            var nextState = CurrentState.Update();

            if (nextState != null && !nextState.Equals(CurrentState))
            {
                CurrentState = (T)nextState;
            }
        }
    }

    public virtual void OnDestroy()
    {
        if (this.m_CurrentState != null)
        {
            // Exit gets null because no state follows.
            this.m_CurrentState.OnExit(null);
            this.m_CurrentState = default(T);
        }
    }
}
