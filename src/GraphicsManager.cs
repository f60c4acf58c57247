/*
 * Each frame pushes the light direction and a wrapping timer to every shader as globals, while
 * SetupLightMapTexture, called separately, swaps the scene's baked lightmaps between one far/near
 * pair and none.
 */
using UnityEngine;

public class GraphicsManager : Singleton<GraphicsManager>
{
    public enum ShaderType
    {
        Unlit = 0,
        Diffuse,
        HalfLambert,
        Rim,
        Outline,
        Toon,
        OverRay,
        ToonOverRay,
        Max,

        None = -1,
    }

    public float timer;

    public Vector4 lightDirection = new Vector4(-1.0f, 0.2f, -0.5f, 0.0f);

    void Start()
    {
    }

    private void Update()
    {
        // The globals are sent before the timer advances, so shaders see the value accumulated up
        // to the previous frame.
        Shader.SetGlobalVector("_LightDir", lightDirection);
        Shader.SetGlobalFloat("_Timer", timer);

        timer += Singleton<TimeManager>.I.DeltaTime3D;
        // Subtracting keeps the overshoot, so 59.98 plus a 0.05 delta becomes 0.03 rather than 0.
        if (timer >= 60.0f)
            timer -= 60.0f; // 나중에 sinCos 해야될텐데 범위를 명확하게 해줌.
    }

    public void SetupLightMapTexture(Texture2D far, Texture2D near)
    {
        // Either texture alone is enough to build a one-entry lightmap array; the one not given
        // stays null inside it.
        if (far != null || near != null)
        {
            LightmapSettings.bakedColorSpace = ColorSpace.Gamma;
            LightmapSettings.lightmapsMode = LightmapsMode.CombinedDirectional;

            LightmapData data = new LightmapData();
            data.lightmapFar = far;
            data.lightmapNear = near;
            LightmapSettings.lightmaps = new LightmapData[] { data };
        }
        else
        {
            // With no textures, the lightmap array is emptied and the baked color space is reset.
            LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;
            LightmapSettings.lightmaps = new LightmapData[] { };
            LightmapSettings.bakedColorSpace = ColorSpace.Uninitialized;
        }
    } 
}
