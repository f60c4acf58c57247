// Stand-in for Unity's standard-assets image effect BlurEffect: keeps its settings; nothing is
// rendered, so nothing is blurred.
using UnityEngine;

public class BlurEffect : MonoBehaviour
{
	public int iterations = 3;
	public float blurSpread = 0.6f;
	public Shader blurShader;
}
