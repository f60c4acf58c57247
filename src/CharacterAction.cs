/*
 * Defines per-character actions driven by Start, Update and IsEnd; the attack action counts as
 * finished once no child named AttackEffect remains under its character, and the wait action
 * finishes at once.
 */
using UnityEngine;

public abstract class CharacterAction
{
	protected Character _parent;
	protected CharacterAction(Character parent)
	{
		_parent = parent;
	}
	public abstract void Start();
	public abstract void Update();
	public abstract bool IsEnd();
}

public class CharacterAction_Attack : CharacterAction
{
	public Character target;
	public bool isResume;

	public CharacterAction_Attack(Character parent) : base(parent)
	{

	}
	public override void Start()
	{

	}
	public override void Update()
	{

	}
	public override bool IsEnd()
	{
		return _parent.myTransform.FindChild("AttackEffect")==null;
	}
}

class CharacterAction_Wait : CharacterAction
{
	public CharacterAction_Wait(Character parent) : base(parent)
	{
	}
	public override void Start()
	{
	}
	public override void Update()
	{
	}
	public override bool IsEnd()
	{
		return true;
	}
}
