// Stand-in for the ex2D plug-in's sprite components (exSprite, exSpriteAnimation): nothing is
// drawn and clips have no frames here, so a clip that is played has ended by the next check.
using UnityEngine;

public class exSprite : MonoBehaviour
{
}

public class exSpriteAnimation : MonoBehaviour
{
	public void Play(string name) { }

	public void PlayDefault() { }

	public bool IsPlaying(string name) { return false; }
}
