/*
 * Default IState bound to a MonoBehaviour owner: the ID is -1, Update returns itself so the state
 * is kept, and every other hook does nothing until it is overridden.
 */
using UnityEngine;

public abstract class StateBase<T> : IState where T : MonoBehaviour
{
	private T _owner;

	public virtual T owner
	{
		get
		{
			return _owner;
		}
		set
		{
			_owner = value;
		}
	}

	protected StateBase(T owner)
	{
		_owner = owner;
	}

	public virtual int GetID()
	{
		return -1;
	}

	public virtual void Start()
	{
	}

	public virtual IState Update()
	{
		return this;
	}

	public virtual void FixedUpdate()
	{
	}

	public virtual void OnEnter(IState prev_state)
	{
	}

	public virtual void OnExit(IState next_state)
	{
	}

	public virtual void OnDrawGizmos()
	{
	}
}
