using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class UI_PortalQuestListMenu : MonoBehaviour 
{
    /// <summary>
    /// The item base height.
    /// </summary>
    [SerializeField]
    private float itemBaseHeight = 0.0f;

    /// <summary>
    /// The item root.
    /// </summary>
    [SerializeField]
    private GameObject itemRoot = null;

    /// <summary>
    /// The title label.
    /// </summary>
    [SerializeField]
    private UILabel titleLabel = null;

    /// <summary>
    /// The item list.
    /// </summary>
    private List<GameObject> itemList = new List<GameObject>();
    
    /// <summary>
    /// Gets or sets the owner.
    /// </summary>
    /// <value>The owner.</value>
    public GameObject Owner { get; set; }

    /// <summary>
    /// Gets or sets the portal.
    /// </summary>
    /// <value>The portal.</value>
    public UI_Portal Portal { get; set; }

    /// <summary>
    /// Open the specified mission.
    /// </summary>
    /// <param name="mission">Mission.</param>
    public void Open(CoopQuestModel.Mission mission)
    {
        Close();

        // ミッション名
        titleLabel.text = mission.name;

        // リスト生成
        CreateListItem(mission);

        Portal.m_LocationInfo.m_ListItems = itemList.ToList();

        // メニュー表示
        Portal.m_LocationInfo.AnimateFromBackWard(() => 
        {
            Portal.m_LocationInfo.m_ListItems.Clear();
        });
    }

    /// <summary>
    /// Close this instance.
    /// </summary>
    public void Close()
    {
        DestroyListItem();   
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    void OnDestroy()
    {
        this.Close();
    }

    /// <summary>
    /// リストアイテムを作成
    /// </summary>
    private void CreateListItem(CoopQuestModel.Mission mission)
    {
        var coopQuestList = Portal.CoopQuest.coopQuests.FindAll(o => o.listId == mission.locationId);

        float offsetY = this.itemBaseHeight;
        foreach (var coopQuest in coopQuestList)
        {
            var obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_QuestListItem")) as GameObject;
            obj.transform.parent = this.itemRoot.transform;
            obj.transform.localPosition = Vector3.up * offsetY;
            obj.transform.localScale = Vector3.one;

            var item = obj.GetComponent<UI_QuestListItem>();
            item.Open(coopQuest, (questItem) => 
            {
                // クエストデータ設定                              
                Singleton<GlobalDataManager>.I.m_CurrentQuest = questItem.m_Quest;
                // バトルメニューを閉じる
                Portal.m_LocationInfo.m_ListItems = itemList.ToList();
                Portal.m_LocationInfo.AnimateToForward(() => 
                {
                    Portal.m_LocationInfo.m_ListItems.Clear();

                    // 以下が、本来の処理
                    Portal.OnSelectCoopQuest(questItem.m_CoopQuest);
                });
            });

            this.itemList.Add(obj);
            offsetY -= 190.0f;
        }
    }

    /// <summary>
    /// リストアイテムの削除
    /// </summary>
    private void DestroyListItem()
    {
        foreach (var obj in this.itemList)
        {
            Destroy(obj);  
        }
        this.itemList.Clear();
    }

}
