using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for the enhance-tree stat windows: it holds the unit, the card detail and the parameter
/// rows. Every preview entry point here only resets the rows, leaving subclasses to decorate them.
/// </summary>
public class UI_UnitEnhanceTreeMenuWindowBase : MonoBehaviour
{
	public UnitModel.Param unit;

	public DeckUserCardDetailModel.CardDetail cardDetail;

	public UI_UnitEnhanceTreeMenu parentMenu;

	public List<UI_UnitEnhanceTreeMenuParameter> parameters = new List<UI_UnitEnhanceTreeMenuParameter>();

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Puts each row back to white at its origin, with the current value shown and the added value
	/// cleared and hidden.
	/// </summary>
	protected void PreviewReset()
	{
		foreach (UI_UnitEnhanceTreeMenuParameter parameter in parameters)
		{
			parameter.currentValue.color = Color.white;
			parameter.currentValue.transform.localPosition = Vector3.zero;
			parameter.currentValue.gameObject.SetActive(true);
			parameter.addValue.text = string.Empty;
			parameter.addValue.gameObject.SetActive(false);
		}
	}

	public virtual void PreviewOn(UI_UnitEnhanceTreeItem item)
	{
		PreviewReset();
	}

	public virtual void PreviewOn(int exceedNum, SkillTreeListModel.ExceedAddParam exceed)
	{
		PreviewReset();
	}

	public virtual void PreviewOff()
	{
		PreviewReset();
	}

	private void OnDrag(UIButtonDragMessage msg)
	{
	}
}
