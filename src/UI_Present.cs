/*
 * Shows the player's presents one server page at a time and lets the player receive one or all of
 * them. RequestPresentList fetches a page into m_Presents along with the page count, and
 * UpdateView rebuilds the list entries, each of which calls back into RequestReceivePresent. A
 * receive request updates the player data in GlobalDataManager and drops the received presents
 * from m_Presents. Once the result dialog is confirmed, it reloads the full deck data and then the
 * current page. Failed requests offer a retry or a move to the fatal scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_Present : MonoBehaviour
{
    [SerializeField]
    private UIPanel m_PresentList;
    [SerializeField]
    private UILabel m_LabelConnecting;
    [SerializeField]
    private UILabel m_LabelNotFound;
    [SerializeField]
    private UILabel m_LabelPage;
    [SerializeField]
    private UILabel m_LabelPageTotal;

    [SerializeField]
    private UIButton m_ButtonPageP;
    [SerializeField]
    private UIButton m_ButtonPageM;

    [SerializeField]
    private UIButton m_ButtonReceiveAll;
    [SerializeField]
    private UISprite m_SpriteReceiveAll;

    [SerializeField]
    private UILabel m_LabelCount;

    /// <summary>
    /// Presents of the current page as last returned by the server, minus any removed after
    /// receiving.
    /// </summary>
    private List<PresentModel.Param> m_Presents = new List<PresentModel.Param>();
    /// <summary>
    /// Entries created by UpdateView; they are destroyed and rebuilt on each view update.
    /// </summary>
    private List<UI_PresentListItem> m_PresentListItems = new List<UI_PresentListItem>();

    private System.Action m_OnClose;

    /// <summary>
    /// Page count from the server. m_PageMax reads it as at least 1, so with 0 pages the view shows
    /// 1 of 1 and index 0 stays valid.
    /// </summary>
    private int m_PageMaxImpl = 0;
    private int m_PageMax { get { return Mathf.Max( m_PageMaxImpl, 1 ); } }
    /// <summary>
    /// Zero-based index of the shown page.
    /// </summary>
    private int m_PageNow = 0;

    public void Open( System.Action onClose )
    {
        m_OnClose = onClose;
        Open_Impl();
    }

    /// <summary>
    /// Starts from a clean state at page 0; it also serves as the retry after a failed list
    /// request.
    /// </summary>
    private void Open_Impl()
    {
        foreach( var item in m_PresentListItems )
        {
            Destroy( item.gameObject );
        }
        m_PresentListItems.Clear();
        m_LabelConnecting.gameObject.SetActive( false );
        m_LabelNotFound.gameObject.SetActive( false );

        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

        RequestPresentList( 0 );
    }

    private void UpdateView( bool bReposition )
    {
        if( bReposition )
        {
            // Resetting the scroll to the origin brings the first entry into view.
            Util.ClearPanelScroll( m_PresentList, Vector3.zero );
        }
        else
        {
            // Otherwise the scroll is kept, and any SpringPanel on the list panel is removed so a
            // running spring motion does not move it.
            foreach( var comp in new List< SpringPanel >( m_PresentList.GetComponents<SpringPanel>() ) )
            {
                Destroy( comp );
            }
        }

        foreach( var item in m_PresentListItems )
        {
            Destroy( item.gameObject );
        }
        m_PresentListItems.Clear();
        m_LabelConnecting.gameObject.SetActive( false );
        m_LabelNotFound.gameObject.SetActive( m_Presents.Count <= 0 );

        // The receive-all button and its sprite follow whether the page has any presents.
        var active = m_Presents.Count > 0;
       
        m_ButtonReceiveAll.collider.enabled  
     = m_ButtonReceiveAll.isEnabled          
     = active;
        m_SpriteReceiveAll.spriteName  
= active 
        ? "btn_common_yes"
        : "btn_common2_disable";

        foreach( var item in m_Presents.Select((v,i)=>new{v,i}) )
        {
            GameObject gobj = Instantiate( Resources.Load("UI/Prefabs/UI_PresentListItem") ) as GameObject;
            gobj.transform.parent = m_PresentList.transform;
            gobj.transform.localScale = Vector3.one;
            // Entries stack 160 units apart from y = 270: index 0 sits at 270 and index 2 at -50.
            gobj.transform.localPosition 
                = Vector3.up  * 270
                + Vector3.down* 160 * item.i;
            UI_PresentListItem present = gobj.GetComponent<UI_PresentListItem>();
            m_PresentListItems.Add(present);
            // Each entry gets RequestReceivePresent(UI_PresentListItem) as its receive callback.
            present.Open
            (
                item.v,
                RequestReceivePresent
            );
        }

        // Shows the player's total present count from status, with digit grouping: 12345 becomes
        // "12,345".
        m_LabelCount.text = string.Format( "{0:#,0}", Singleton<GlobalDataManager>.I.m_Player.status.presentNum );
        // Shown one-based, so index 0 displays "1"; the trailing space in the format is trimmed
        // away.
        m_LabelPage.text = string.Format( "{0:#,0} ", m_PageNow + 1 ).Trim();
        m_LabelPageTotal.text = string.Format( "{0:#,0}", m_PageMax );
        // Next is enabled below the last page and previous above the first; with m_PageMax at 1
        // both are off.
        m_ButtonPageP.collider.enabled
     = m_ButtonPageP.isEnabled
     = m_PageNow < m_PageMax - 1;
        m_ButtonPageM.collider.enabled
     = m_ButtonPageM.isEnabled
     = m_PageNow > 0;
    }

    private void RequestPresentList( int page )
    {
        // Clamps with the page count known before this request. With 3 pages, a request for 5
        // becomes 2 and one for -1 becomes 0.
        m_PageNow = Mathf.Clamp( page, 0, m_PageMax - 1 );
        m_LabelConnecting.gameObject.SetActive( true );
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        var sendParam = new PresentListSendParam();
        sendParam.page = m_PageNow;
        Singleton<NetworkManager>.I.Request<PresentListSendParam, PresentListModel>
        (
            PresentListModel.URL,
            sendParam,
            ( ret ) =>
            {
                switch( ret.Error )
                {
                    case App.Network.Error.None:
                        {
                            // The list and the page count are replaced together before the view is
                            // rebuilt.
                            m_Presents = ret.result.presents;
                            m_PageMaxImpl = ret.result.pageNumMax;
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            UpdateView
                            (
                                true
                            );
                        }
                        break;

                    default:
                        {
                            Singleton<UIManager>.I.CommonUI.OpenDialog
                            (
                                Dialog.Type.YesNo,
                                ret.Error,
                                ( sel ) =>
                                {
                                    if( sel == Dialog.Result.Yes )
                                    {
                                        // The retry restarts from page 0 through Open_Impl rather
                                        // than repeating the same page.
                                        Open_Impl();
                                    }
                                    else
                                    {
                                        SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
                                    }
                                }
                            );
                        }
                        break;
                }
            }
        );
    }

    /// <summary>
    /// These overloads narrow down to a list, so single entries and the receive-all button share
    /// one request path.
    /// </summary>
    private void RequestReceivePresent( UI_PresentListItem item )
    {
        RequestReceivePresent( item.m_Present );
    }

    private void RequestReceivePresent( PresentModel.Param present )
    {
        var presents = new List<PresentModel.Param>();
        presents.Add( present );
        RequestReceivePresent( presents );
    }

    private void RequestReceivePresent( List<PresentModel.Param> presents )
    {
        var sendParam = new PresentReceiveSendParam();
        // Only the id of each present is sent.
        foreach( var present in presents.Select((v,i)=>new {v,i}) )
        {
            sendParam.ids.Add( present.v.id );
        }

        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        Singleton<NetworkManager>.I.Request<PresentReceiveSendParam, PresentReceiveModel>
        (
            PresentReceiveModel.URL,
            sendParam,
            ( ret ) =>
            {
                switch( ret.Error )
                {
                    case App.Network.Error.None:
                        {
                            // Status is replaced, while cards, weapons and units are appended to
                            // the local lists. RequestDeckAllList later replaces these lists with
                            // the server's full copies.
                            Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;

                            Singleton<GlobalDataManager>.I.m_Player.stockCards.AddRange( ret.result.userCards );
                            Singleton<GlobalDataManager>.I.m_Player.stockWeapons.AddRange( ret.result.userWeapons );

                            // Received units are added to every deck.
                            foreach( DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks )
                            {
                                deck.units.AddRange( ret.result.units );
                            }
                            Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                            // Menu and town views are refreshed only when their managers exist.
                            if( Singleton<OutGameManager>.IsValid() )
                            { 
                                Singleton<OutGameManager>.I.Menu.RefreshTopMenu(); 
                            }

                            if( Singleton<TownManager>.IsValid() )
                            {
                                Singleton<TownManager>.I.UpdateTownInfo();
                            }

                            // 受け取りロジック
                            string messageResult = string.Empty;
                            // The message uses the server's count of received presents, not the
                            // number of ids sent. A count of 0 or below gives the no-receive
                            // warning; 1 or more gives the formatted result.
                            int count = ret.result.receivePresentNum;
                            if( count <= 0 )
                            {
                                messageResult = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SYS_PRESENT_WARN_NORECEIVE );
                            }
                            else if( count >= 1 )
                            {
                                messageResult = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.PRESENT_RESULT_RECEIVE ), count );
                            }

                            // The sound plays only when more than one present was received.
                            if( count > 1 )
                            {
                                Singleton<SoundManager>.I.Play( SoundManager.SE.get2, false, 0 );
                            }

                            Singleton<UIManager>.I.CommonUI.OpenDialog(
                                Dialog.Type.OK, 
                                messageResult,
                                ( sel ) =>
                                {
                                    // After the dialog is confirmed, the deck data is reloaded
                                    // before the page is requested again.
                                    RequestDeckAllList(
                                        () =>
                                        {
                                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                            // An emptied page lowers the known page count, so the
                                            // clamp steps back one page. With 3 pages on index 2,
                                            // the count becomes 2 and index 1 is requested.
                                            if( m_Presents.Count <= 0 ) m_PageMaxImpl--;
                                            RequestPresentList( m_PageNow );
                                        }
                                    );
                                }
                            );

                            // Runs right after the dialog opens and before its callback, so
                            // m_Presents no longer holds the received presents when the reload is
                            // decided.
                            RemovePresents( sendParam.ids );

                            NetworkNative.unlockAchievements(ret.result.achievements);
                        }
                        break;

                    default:
                        {
                            Singleton<UIManager>.I.CommonUI.OpenDialog
                            (
                                Dialog.Type.YesNo,
                                ret.Error,
                                ( sel ) =>
                                {
                                    if( sel == Dialog.Result.Yes )
                                    {
                                        // Yes resends the same list of presents.
                                        RequestReceivePresent( presents );
                                    }
                                    else
                                    {
                                        SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
                                    }
                                }
                            );
                        }
                        break;
                }
            }
        );
    }

    /// <summary>
    /// Removes at most one present per id, the first match. Ids without a match are skipped, and a
    /// repeated id removes one further match each time.
    /// </summary>
    private void RemovePresents( List<string> ids )
    {
        foreach( var id in ids )
        {
            var removeList = m_Presents.Where( p => p.id == id );
            if( removeList.Count() <= 0 )
            {
                continue;
            }
            m_Presents.Remove( removeList.First() );
        }
    }

    private void RequestDeckAllList( System.Action onComplete )
    {
        // Replaces the local card, weapon, item and deck lists with the server's, then calls
        // onComplete. A failure offers a retry that keeps the same onComplete.
        Singleton<NetworkManager>.I.Request<DeckAllListModel>
        (
            DeckAllListModel.URL,
            ( ret ) =>
            {
                switch( ret.Error )
                {
                    case App.Network.Error.None:
                        {
                            Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
                            Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
                            Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
                            Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                            Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                            onComplete();
                        }
                        break;

                    default:
                        {
                            Singleton<UIManager>.I.CommonUI.OpenDialog
                            (
                                Dialog.Type.YesNo,
                                ret.Error,
                                ( sel ) =>
                                {
                                    if( sel == Dialog.Result.Yes )
                                    {
                                        RequestDeckAllList( onComplete );
                                    }
                                    else
                                    {
                                        SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
                                    }
                                }
                            );
                        }
                        break;
                }
            }
        );
    }

    void OnButton( GameObject buttonObj )
    {
        switch( buttonObj.name )
        {
            // Close and every unlisted button name reach the close callback; the panel is not
            // destroyed here.
            case "Button Close":
            default:
                {
                    if( m_OnClose != null )
                    {
                        m_OnClose();
                    }
                }
                break;

            case "Button Receive All":
                {
                    // The confirmation shows how many presents the current page holds, and Yes
                    // sends that list.
                    var presents = m_Presents;
                    if( presents.Count > 0 )
                    {
                        var strConfirmReceive = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.PRESENT_CONFIRM_RECEIVE_BATCH ), presents.Count );
                        Singleton<UIManager>.I.CommonUI.OpenDialog
                        (
                            Dialog.Type.YesNo,
                            strConfirmReceive,
                            ( sel ) =>
                            {
                                if( sel == Dialog.Result.Yes )
                                {
                                    RequestReceivePresent( presents );
                                }
                            }
                        );
                    }
                }
                break;

            case "Button Page +":
                // Page buttons request the neighbouring page, and RequestPresentList clamps it
                // into range.
                RequestPresentList( m_PageNow + 1 );
                break;

            case "Button Page -":
                RequestPresentList( m_PageNow - 1 );
                break;
        }
    }
}
