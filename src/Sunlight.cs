/*
 * Flickers light textures. At start, each entry gets random noise offsets and captures its
 * material color. Every frame, its alpha becomes the starting alpha times Perlin noise sampled
 * along a y that advances with time, times the global alpha.
 */
using UnityEngine;
using System.Collections.Generic;


public class Sunlight : MonoBehaviour {
		[System.Serializable]
		public class LightTex {
				public RadiationPrimitive radiation;
		public Color			startColor;
		public Vector2          noiseScale  = Vector2.zero;
		public Vector2          noiseAlpha  = Vector2.zero;
		}
		public List<LightTex> lights = new List<LightTex>();
		public float alpha = 1.0f;
		
		// Use this for initialization
		void Start () 
		{
      if (Singleton<CameraManager>.I.root3D != null)
    	{
			}
			foreach (LightTex p in lights) {
				p.noiseScale = new Vector2 (Random.Range(0.0f,1.0f),Random.Range(0.0f,1.0f));
				p.noiseAlpha = new Vector2 (Random.Range(0.0f,1.0f),Random.Range(0.0f,1.0f));
				p.startColor = p.radiation.renderer.material.color;
			}
		}
		
		void Update()
		{
			foreach (LightTex p in lights) {
			p.noiseAlpha.y += Singleton < TimeManager >.I.DeltaTime3D;
				Color pColor = p.startColor;
				// For example, a start alpha of 0.8, noise of 0.5 and alpha of 1 give 0.4; the RGB
				// values stay as captured.
				p.radiation.renderer.material.color = new Color (pColor.r,pColor.g,pColor.b,pColor.a*Mathf.PerlinNoise (p.noiseAlpha.x,p.noiseAlpha.y)*alpha);
			}
		}
}
