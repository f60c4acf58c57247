/*
 * Animates a warp arrow: its alpha ping-pongs to zero over one second, while it turns -360 degrees
 * about x every four seconds at a linear rate. SetupEvil sets a fixed opaque color and adds an
 * EvilWarp effect under the same parent, at zero offset and unit scale.
 */
using UnityEngine;

public class WarpArrow : MonoBehaviour {

	void Start () 
	{
		Color col = this.renderer.material.color;
		iTween.ColorTo(this.gameObject,iTween.Hash("color",new Color(col.r,col.g,col.b,0.0f),"time",1.0f,"looptype",iTween.LoopType.pingPong));
		iTween.RotateAdd(this.gameObject,iTween.Hash("x",-360.0f,"time",4.0f,"looptype",iTween.LoopType.loop,"easetype",iTween.EaseType.linear));
	}
	
	public void SetupEvil()
	{
		this.renderer.material.color = new Color(47.0f/255.0f,0.0f,68.0f/255.0f,1.0f);
		GameObject effect = (GameObject)GameObject.Instantiate(Resources.Load("Common/Prefabs/EvilWarp"));
		effect.transform.parent = this.transform.parent;
		effect.transform.localPosition = Vector3.zero;
		effect.transform.localScale = Vector3.one;
	}
}
