/*
 * Builds the portal's top list of at most two banners, one for the first regular mission and one
 * for the first event mission, each at its serialized height. A regular banner's click message
 * comes back to OnClickMissionItem, while an event banner reports through its Open callback. Both
 * paths set the global current location, then hand the banners to the top info view to animate
 * away and play the counter animation before calling the matching Portal selection method.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;


public class UI_PortalMissionListMenu : MonoBehaviour
{
    [SerializeField] float m_LocationBannerHeight;
	[SerializeField] float m_EventLocationBannerHeight;

	private List<GameObject>	itemList		= new List<GameObject>();

	public GameObject	Owner		{ get; set; }
	public UI_Portal	Portal		{ get; set; }


    // リスト作成
	public
	void						Open()
	{
		CreateListItem();
    }
	
	// ロビー情報クローズ
	public
	void						Close()
	{
		DestroyListItem();
	}
	
	void OnDestroy()
	{
		Close();
	}
	
	void						CreateListItem()
	{
		if( 0 < Portal.CoopQuest.coopLists.Count )
		{
			// Only the first entry of coopLists gets a banner.
			GameObject obj = Instantiate( Resources.Load( "UI/Prefabs/Portal/UI_PortalMissionListItem" ) ) as GameObject;
			obj.transform.parent			= gameObject.transform;
			// Placed m_LocationBannerHeight above this menu's origin; scale is reset to one
			// because assigning transform.parent keeps the world scale.
			obj.transform.localPosition	= Vector3.up * m_LocationBannerHeight;
			obj.transform.localScale		= Vector3.one;
			
			CoopQuestModel.Mission data = Portal.CoopQuest.coopLists[ 0 ];
			UI_PortalMissionListItem com		= obj.GetComponent<UI_PortalMissionListItem>();
			com.Setup( data, gameObject );

			itemList.Add( obj );
		}

		if( 0 < Portal.CoopQuest.coopEventLists.Count )
		{
			GameObject obj = Instantiate( Resources.Load( "UI/Prefabs/Portal/UI_PortalEventLocationListItem" ) ) as GameObject;
			obj.transform.parent			= gameObject.transform;
			obj.transform.localPosition	= Vector3.up * m_EventLocationBannerHeight;
			obj.transform.localScale		= Vector3.one;

			var eventMission = Portal.CoopQuest.coopEventLists[ 0 ];

			// Copies the four fields the event banner needs into a LocationEventModel.Param.
			var param = new LocationEventModel.Param
			{
				locationId			= eventMission.locationId,
				name				= eventMission.name,
				bannerImg			= eventMission.bannerImg,
				limitTimeInfo		= eventMission.limitTimeInfo
			};

			var com	= obj.GetComponent<UI_PortalEventLocationListItem>();
			com.Open( param, ret =>
				{
					// The location the banner reports becomes the current location before the
					// transition starts.
					Singleton<GlobalDataManager>.I.m_CurrentLocation = ret;
					MoveToPortalQuestView( UI_PortalCounter.Anim.Event_In,
						()=>{
							Portal.OnSelectCoopEventMission( eventMission );
						}
					);
				}
			);

			itemList.Add( obj );
		}
	}
	// ロビー情報クリア
	void						DestroyListItem()
	{
		foreach( GameObject item in itemList )
		{
			Destroy( item );
		}
		
		itemList.Clear();
	}

    private void OnClickMissionItem( GameObject obj )
    {
        // The clicked object is a child of the banner, so the item component is looked up on its
        // parent.
        UI_PortalMissionListItem com = obj.transform.parent.GetComponent<UI_PortalMissionListItem>();
        CoopQuestModel.Mission data = com.MissionData;
        // Only locationId and name are set on the new location.
        Singleton<GlobalDataManager>.I.m_CurrentLocation = new LocationModel.Param
        {
            locationId = data.locationId,
            name = data.name,
        };

        MoveToPortalQuestView( UI_PortalCounter.Anim.Normal_In, ()=>
        {
            Portal.OnSelectCoopMission( data );
        });
    }

	void						MoveToPortalQuestView( UI_PortalCounter.Anim animMode, Action OnAnimationComplete )
	{
		// Gives the top view a copy of the banners, cleared after its animation; itemList still
		// owns them for DestroyListItem.
		Portal.m_TopInfo.m_ListItems = itemList.ToList();
		Portal.m_TopInfo.AnimateToForward( ()=>
		{
			Portal.m_TopInfo.m_ListItems.Clear();
			// Plays the counter animation with the black background fade, then runs the selection
			// action.
			Portal.PortalCount.Play( animMode, Portal.OnFadeInBlackBG,  OnAnimationComplete );
		});
	}
}
