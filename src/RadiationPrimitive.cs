/*
 * A shaft of light of a sunlight effect: its mesh and material come with the prefab, and Sunlight
 * flickers the colour of its renderer.
 */
using UnityEngine;

public class RadiationPrimitive : MonoBehaviour
{
}
