/*
 * Shows one event location as a list entry. Open fills the date label and loads the banner
 * asynchronously, and any button press hands the stored event to the callback given to Open.
 */
using UnityEngine;

public class UI_PortalEventLocationListItem : MonoBehaviour
{
    [SerializeField]
    public UILabel m_LabelDate;
    [SerializeField]
    public UITexture m_TextureLabel;

    private LocationEventModel.Param m_EventLocation;
    private System.Action<LocationEventModel.Param> m_OnButton;

    public void Open( LocationEventModel.Param eventLocation, System.Action<LocationEventModel.Param> onButton )
    {
        m_EventLocation = eventLocation;
        m_OnButton = onButton;

        m_LabelDate.text = m_EventLocation.limitTimeInfo;

        // The banner stays hidden until the async load delivers it.
        m_TextureLabel.gameObject.SetActive(false);
        
		Singleton<ResourceManager>.I.LoadAsyncRequest( m_EventLocation.GetBannerImgPath(), this, 
        (asset) => 
        {
            // Unity compares a destroyed component as null, so this skips the update if the entry
            // is gone before loading completes.
            if (m_TextureLabel != null)
            {
				// If the loaded asset is not a Texture2D, the cast yields null.
				m_TextureLabel.mainTexture = asset.asset as Texture2D;
                m_TextureLabel.gameObject.SetActive(true);
            }
		} );
    }

    void OnButton( GameObject buttonObj )
    {
        switch( buttonObj.name )
        {
            default:
                {
                    if( m_OnButton != null )
                    {
                        m_OnButton( m_EventLocation );
                    }
                }
                break;
        }
    }
}
