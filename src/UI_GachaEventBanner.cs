using UnityEngine;

public class UI_GachaEventBanner : MonoBehaviour
{
    [SerializeField]
    UISprite spriteBar;

    [SerializeField]
    UITexture textureBanner;

    /// <summary>
    /// Activates the banner and clears the old texture, then applies the loaded Texture2D only if
    /// the texture widget still exists when the load completes.
    /// </summary>
    public void Setup(string path)
    {
        gameObject.SetActive(true);
        textureBanner.mainTexture = null;
        Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, asset =>
        {
            if (textureBanner != null)
            {
                textureBanner.mainTexture = asset.asset as Texture2D;
            }
        }, true, false);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The bar height plus the banner texture height, used to stack banners.
    /// </summary>
    public float Height
    {
        get
        {
            return spriteBar.height + textureBanner.height;
        }
    }
}
