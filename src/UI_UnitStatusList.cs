/*
 * Rebuilds a row of unit cards on each Open call, with the chosen unit at the panel origin;
 * centring events and image taps are passed on as unit callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_UnitStatusList : MonoBehaviour {
	[SerializeField] private UIPanel m_UIPanel;
	[SerializeField] private UICenterOnChild m_UICenterOfChild;
	public List<UI_UnitStatusListItem> m_Items = new List<UI_UnitStatusListItem>();

	public System.Action<UnitModel.Param> m_OnCenter = null;
	public System.Action<UnitModel.Param> m_OnButton = null;

    public bool IsValid {
        get { return m_Items.Count > 0; }
    }

	void Awake() {
		// Unsubscribed in OnDestroy so the centring component never calls back into a destroyed
		// list.
		this.m_UICenterOfChild.onStart += OnCenterOfChild;
	}

	void OnDestroy() {
		this.m_UICenterOfChild.onStart -= OnCenterOfChild;
	}

	void OnCenterOfChild() {
		OnCenterOfChild( this.m_UICenterOfChild.centeredObject );
	}

	void OnCenterOfChild(GameObject centeredObject) {
		var item = centeredObject.GetComponent< UI_UnitStatusListItem >();
		if( item != null && this.m_OnCenter != null ) {
			this.m_OnCenter( item.m_Unit );
		}
	}

	public void Open( List< UnitModel.Param > units, int currentNo ) {
		if (currentNo >= units.Count) {
			currentNo = 0;
		}

		//表示の初期化
		foreach( var item in m_Items ) {
			Destroy( item.gameObject );
		}
		this.m_Items.Clear();
		// The scroll offset resets to zero so the card positions computed below line up with the
		// panel origin.
		Util.ClearPanelScroll( this.m_UIPanel, Vector3.zero );

		//アイテム生成
		foreach( var v in units.Select( ( v, i ) => new { v, i } ) ) {
			var go = Instantiate( Resources.Load( "UI/Prefabs/UI_UnitStatusListItem" ) ) as GameObject;
			go.transform.parent = this.m_UIPanel.transform;
			go.transform.localScale = Vector3.one;
			// Cards sit 320 apart relative to the chosen one: with currentNo 2, card 0 lands at x
			// -640 and card 2 at 0.
			go.transform.localPosition = Vector3.right * 320f * (v.i - currentNo);

			var item = go.GetComponent< UI_UnitStatusListItem >();
			item.Open( v.v, (UI_UnitStatusListItem listItem) =>  {
				//イメージボタン
				if( this.m_OnButton != null ) {
					this.m_OnButton( listItem.m_Unit );
				}
			}, (UI_UnitListItem item2) => {
				Singleton< OutGameManager >.I.Menu.OpenUnitDetail( item2.m_Unit, null );
			} );
			this.m_Items.Add( item );
		}
		// With no units no card exists, so m_OnCenter is not called.
		if (currentNo < m_Items.Count) {
			OnCenterOfChild(m_Items[currentNo].gameObject);
		}
	}
}
