/*
 * Draws the battle minimap as a UITexture whose shader is rotated, offset and scaled each frame
 * from samplingRotation, targetPosition / fieldSize and 1 / zoom. Cursors for characters, the goal
 * and placement colliders are instantiated from MiniMap prefabs and parented under the texture.
 * The map tracks them so that RemoveCharacter, RemovePlacement and Cleanup can destroy them.
 * OnDestroy runs Cleanup and then resets the cached material's parameters.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiniMap : MonoBehaviour
{
	private GoalPosCursor                              miniMapGoalPosCursor;
	public UITexture                                tex;
	public UISprite                                 frame;
	/// <summary>
	/// Each placement object keeps the list of all marks made from its colliders, so
	/// RemovePlacement can destroy them together.
	/// </summary>
	private Dictionary<PlacementObject, List<PlacementColliderMark>>  marks                   = new Dictionary<PlacementObject, List<PlacementColliderMark>>();
	private List<CharaPosCursor>                    miniMapCharaCursors         = new List<CharaPosCursor>();
	public GameObject                               goalCursorRoot;

	// カメラにあわせて回転用の角度
	public float                                    samplingRotation;
	public Material                                 mat;
	public Vector3                                  targetPosition = Vector3.zero;
	public float                                    zoom = 1f;

	/// <summary>
	/// Divides the target's X and Z into a texture offset: a target of (50, 0, 25) on a field of
	/// (100, 100) gives an offset of (0.5, 0.25).
	/// </summary>
	public Vector2                                  fieldSize = Vector2.one;
	//===============================================

	public enum CursorType
	{
		User               ,
		Friend             ,
		Enemy              ,
	}
	//===============================================

	// Use this for initialization
	void Start ()
	{
		tex = GetComponent<UITexture>();
		// Caches the widget's material so that OnDestroy can reset it later.
		mat = tex.material;
	}

	// Update is called once per frame
	void Update () {
		SetRotation(samplingRotation);
		SetOffset(targetPosition.x / fieldSize.x, targetPosition.z / fieldSize.y);
		// A zoom of 2 gives a texture scale of 0.5, so half the map fills the widget.
		SetScale(1.0f / zoom, 1.0f / zoom);

		// ゴールカーソル回転はここだけ。
		goalCursorRoot.transform.localRotation = Quaternion.Euler(0,0,samplingRotation);
	}

	// Minimap Image切り替え
	public void SetTexture(Texture2D map_tex, Texture2D map_line_tex)
	{
		tex.mainTexture = map_tex;
		// The line texture goes into the shader's _LineTex slot beside the main map texture.
		mat.SetTexture("_LineTex", map_line_tex);
	}

	public void SetRotation(float rot)
	{
		// The drawCall is null until NGUI builds it, so the frame is skipped. Update calls this
		// again every frame. Both the draw call's dynamic and base materials are set so they stay
		// in step.
		if (tex != null && tex.drawCall != null)
		{
			tex.drawCall.dynamicMaterial.SetFloat("_Rotate", rot);
			tex.drawCall.baseMaterial.SetFloat("_Rotate"   , rot);
		}
	}
	public void SetOffset(float s, float t)
	{
		if (tex != null && tex.drawCall != null)
		{
			tex.drawCall.dynamicMaterial.SetTextureOffset("_MainTex", new Vector2(s, t));
			tex.drawCall.baseMaterial.SetTextureOffset("_MainTex"   , new Vector2(s, t));
		}
	}
	public void SetScale(float x, float y)
	{
		if (tex != null && tex.drawCall != null)
		{
			tex.drawCall.dynamicMaterial.SetTextureScale("_MainTex", new Vector2(x, y));
			tex.drawCall.baseMaterial.SetTextureScale("_MainTex"   , new Vector2(x, y));
		}
	}

	public void AddChara(Character chara,CursorType type)
	{
		// The array is indexed by CursorType, so its order must match the enum. User and Friend
		// share one prefab.
		string[] cursorPath0 = new string[]{"UserPosCursor","UserPosCursor","EnemyPosCursor"};
		CharaPosCursor spCursor         = ((GameObject)Instantiate(Resources.Load("MiniMap/" + cursorPath0[(int)type]))).GetComponent<CharaPosCursor>();
		spCursor.parentMap              = this;
		spCursor.ParentCharacter        = chara;
		// Under the texture, cursor positions are local to the map.
		spCursor.transform.parent       = this.tex.transform;
		spCursor.transform.localPosition= Vector3.zero;
		spCursor.transform.localScale   = Vector3.one;
		miniMapCharaCursors.Add(spCursor);
	}
	public void AddGoal(TouchWarpBox box)
	{
		GoalPosCursor spCursor          = ((GameObject)Instantiate(Resources.Load("MiniMap/GoalPosCursor"))).GetComponent<GoalPosCursor>();
		spCursor.parentMap              = this;
		spCursor.ParentWarp             = box;
		spCursor.transform.parent       = this.tex.transform;
		spCursor.transform.localPosition= Vector3.zero;
		spCursor.transform.localScale   = Vector3.one;
		this.miniMapGoalPosCursor       = spCursor;
	}
	public void AddPlacementObject(PlacementObject po)
	{
		// Only solid box, sphere and capsule colliders become marks. Triggers and any other
		// collider type are skipped.
		Collider[] cols = po.GetComponentsInChildren<Collider>();
		foreach(Collider col in cols)
		{
			PlacementColliderMark spCursor = null;
			if (col.isTrigger){ continue; }
			if (col is BoxCollider)
			{
				spCursor = ((GameObject)Instantiate(Resources.Load("MiniMap/PlacementColliderMark"))).GetComponent<PlacementColliderMark>();
				spCursor.parentMap = this;
				spCursor.SetupBox(col as BoxCollider);
			}
			else if (col is SphereCollider)
			{

				spCursor = ((GameObject)Instantiate(Resources.Load("MiniMap/PlacementColliderMark"))).GetComponent<PlacementColliderMark>();
				spCursor.parentMap = this;
				spCursor.SetupSphere(col as SphereCollider);
			}
			else if (col is CapsuleCollider)
			{
				spCursor = ((GameObject)Instantiate(Resources.Load("MiniMap/PlacementColliderMark"))).GetComponent<PlacementColliderMark>();
				spCursor.parentMap = this;
				spCursor.SetupCapsule(col as CapsuleCollider);
			}
			else {continue;}

			spCursor.transform.parent = this.tex.transform;
			spCursor.transform.localPosition=            Vector3.zero;
			spCursor.transform.localScale   =            Vector3.one;

			// A list is created on the first mark, so an object with no qualifying colliders never
			// gets an entry.
			if (this.marks.ContainsKey(po) == false)
			{
				this.marks.Add(po,new List<PlacementColliderMark>());
			}
			this.marks[po].Add(spCursor);
		}
	}

	public Vector2 GetSize()
	{
		return new Vector2(tex.localSize.x, tex.localSize.y);
	}

	public void Cleanup()
	{

		// Destroys every cursor and mark and empties the tracking collections, so the map can be
		// filled again from scratch.
		foreach (CharaPosCursor cpc in miniMapCharaCursors)
		{
			Destroy(cpc.gameObject);
		}
		miniMapCharaCursors.Clear();

		foreach (KeyValuePair<PlacementObject,List<PlacementColliderMark>> pair in marks)
		{
			foreach (PlacementColliderMark pcm in pair.Value)
			{
				Destroy(pcm.gameObject);
			}
			pair.Value.Clear();
		}
		marks.Clear();

		if (this.miniMapGoalPosCursor != null)
		{
			Destroy(this.miniMapGoalPosCursor.gameObject);
		}
		// The field is cleared even when the cursor was already destroyed.
		this.miniMapGoalPosCursor = null;
	}

	public void RemoveCharacter(Character chara)
	{
		foreach (CharaPosCursor cpc in miniMapCharaCursors)
		{
			if (cpc.ParentCharacter == chara)
			{
				// Returning right after Remove avoids continuing an enumeration of a modified
				// list, which would throw. Only the first cursor for the character is removed.
				miniMapCharaCursors.Remove(cpc);
				Destroy(cpc.gameObject);
				return;
			}
		}
	}

	public void RemovePlacement(PlacementObject pobj)
	{
		// Unknown or already removed objects are ignored.
		if (!marks.ContainsKey(pobj)){return;}
		foreach (PlacementColliderMark pcm in marks[pobj])
		{
			Destroy(pcm.gameObject);
		}
		marks.Remove(pobj);
	}

	void OnDestroy() {
		Cleanup();
		// Puts the material back to zero rotation, zero offset and unit scale after the tracked
		// objects are cleaned up.
		if (mat != null) {
			mat.SetFloat("_Rotate", 0);
			mat.SetTextureOffset("_MainTex", Vector2.zero);
			mat.SetTextureScale("_MainTex", Vector2.one);
		}
	}
}
