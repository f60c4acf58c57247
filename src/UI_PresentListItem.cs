/*
 * One row of the present list. Open fills the title, description and date labels, spawns a
 * UI_PresentIcon prefab under m_PlacePresentIcon, hands it the present, and stores the callback.
 * OnButton dispatches on the name of the pressed object and fires that callback when the get
 * button is pressed.
 */
using UnityEngine;
using App;
using System;

public class UI_PresentListItem : MonoBehaviour
{
		[SerializeField]
		private UILabel m_LabelTitle = null;
		[SerializeField]
		private UILabel m_LabelDescription = null;
		[SerializeField]
		private UILabel m_LabelDate = null;
		[SerializeField]
		private GameObject m_PlacePresentIcon = null;
		public PresentModel.Param m_Present = null;
		private Action<UI_PresentListItem> m_OnButton = null;
		
		private UI_PresentIcon m_PresentIcon = null;
	
	
		public void Open (PresentModel.Param present, Action<UI_PresentListItem> onButton)
		{
			this.m_Present = present;
			this.m_OnButton = onButton;

			// 見た目.
			{
					this.m_LabelTitle.text = this.m_Present.name;
					this.m_LabelDescription.text = this.m_Present.comment;
					this.m_LabelDate.text = this.m_Present.timeInfo;
				
					// Each Open call instantiates a new icon. Zero position and unit scale reset
					// the prefab's local transform after reparenting, so the icon sits at the
					// placeholder's origin.
					GameObject prefab = Instantiate( Resources.Load ("UI/Prefabs/UI_PresentIcon")) as GameObject;
					prefab.transform.parent = this.m_PlacePresentIcon.transform;
					prefab.transform.localPosition = Vector3.zero;
					prefab.transform.localScale = Vector3.one;
					this.m_PresentIcon = prefab.GetComponent<UI_PresentIcon> ();
					this.m_PresentIcon.SetPresent (this.m_Present);
			}
	}
	
	private void OnButton (GameObject buttonObj)
	{
			switch (buttonObj.name) {
			case "Button Get":
					// With no callback registered, the get button does nothing.
					if (this.m_OnButton != null) {
							this.m_OnButton (this);
					}
					break;
			
			case "IconSprite":
			case "IconTexture":
					switch (this.m_Present.PresentType) {
					case PresentModel.Param.TypeIndex.Card:
							Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.OK, "（未実装）", null);
							break;
			    
					default:
							Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.OK, "（未実装）", null);
							break;
					}			
					break;
			
			default:
					break;
			}			
	}
}
