/*
 * Base for UI states owned by a MonoBehaviour; every IState member has a do-nothing default, so a
 * state overrides only what it needs.
 */
using UnityEngine;

/// <summary>
/// UIStateの基底クラス
/// </summary>

public abstract class UIStateBase<T> : IState where T : MonoBehaviour
{
    // Stateをぶらさげるコンポーネントメンバはprotectedだとアクセスできないので注意
    public T owner { get; set; }

    public virtual int GetID()
    {
        return -1;
    }

    public virtual void Start()
    { }

    /// <summary>
    /// Returning this tells the context to stay in this state.
    /// </summary>
    public virtual IState Update()
    { return this; }

    public virtual void FixedUpdate()
    { }

    public virtual void OnEnter(IState prevState)
    { }

    public virtual void OnExit(IState nextState)
    { }

    public virtual void OnDrawGizmos()
    { }
}
