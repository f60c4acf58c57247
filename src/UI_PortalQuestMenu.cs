using UnityEngine;

public class UI_PortalQuestMenu : MonoBehaviour 
{
    /// <summary>
    /// The quest list menu.
    /// </summary>
    [SerializeField]
    private UI_PortalQuestListMenu questListMenu = null;
    
    /// <summary>
    /// Gets or sets the owner.
    /// </summary>
    /// <value>The owner.</value>
    public UI_Portal Owner { get; set; }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    public void Awake()
    {
        Owner.m_LocationInfo.SetupDefaultPos();        
    }    

    /// <summary>
    /// Open the specified mission.
    /// </summary>
    /// <param name="mission">Mission.</param>
    public void Open(CoopQuestModel.Mission mission)
    {
        this.Close();

        questListMenu.Portal = Owner;
        questListMenu.Owner = this.gameObject;
        questListMenu.Open(mission);
    }

    /// <summary>
    /// Open the specified eventMission.
    /// </summary>
    /// <param name="eventMission">Event mission.</param>
    public void Open(CoopQuestModel.EventMission eventMission)
    {
        // 便宜的に
        var mission = new CoopQuestModel.Mission()
        {
            locationId = eventMission.locationId,
            name = eventMission.name
        };
        this.Open(mission);
    }

    /// <summary>
    /// Close this instance.
    /// </summary>
    public void Close()
    {
        if (null != this.questListMenu)
        {
            this.questListMenu.Close();
        }
    }

    /// <summary>
    /// Raises the button cancel event.
    /// </summary>
    private void OnButtonCancel()
    {
        UI_PortalCounter.Anim taraAnim = UI_PortalCounter.Anim.Normal_Out;
        if (Owner.SelectEventMission != null && Owner.SelectMission == null)
        {
            taraAnim = UI_PortalCounter.Anim.Take_0012;
        }
        
        Owner.PortalCount.Play(taraAnim, Owner.OnFadeOutBlackBG, () =>
        {
            Owner.OnSelectCoopTop();
        });      
    }
}
