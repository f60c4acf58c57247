/*
 * Put on a field root by FieldModel.CombineMeshs: the objects the field's meshes were merged into,
 * by use: drawn meshes, colliders that stop everything, colliders that stop characters only.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombinedMesh : MonoBehaviour
{
	public List<GameObject> draw = new List<GameObject>();
	public List<GameObject> hitAll = new List<GameObject>();
	public List<GameObject> hitChara = new List<GameObject>();
}
