/*
 * A logo prefab (mission start/clear/failed, rank up, class up, building complete): the owner
 * plays its animation and waits while targetAnimation, the animation that shows it, is playing.
 */
using UnityEngine;

public class Logo : MonoBehaviour
{
	public Animation targetAnimation;
}
