/*
 * An animated wall door whose line material scrolls through eight texture offsets while it stands.
 * Open and Close toggle its particles, its "Hit" collider and the door record in stage data. It
 * never acts as a path-grid obstacle.
 */
using UnityEngine;

public class WallDoor : Door
{
	/// <summary>
	/// Eight vertical offsets 0.125 apart; with the 0.125 vertical texture scale set in Start, each
	/// shows a different eighth of the texture.
	/// </summary>
	Vector2[] texs = new Vector2[]
	{
		new Vector2(0, 0f),
		new Vector2(0, 0.125f),
		new Vector2(0, 0.25f),
		new Vector2(0, 0.375f),
		new Vector2(0, 0.5f),
		new Vector2(0, 0.625f),
		new Vector2(0, 0.75f),
		new Vector2(0, 0.875f)
	};

	Material mat;
	Animation anim;
	GameObject particleObj;
	int offsetId;
	float timer;
	Collider colli;

	protected override void Awake()
	{
		base.Awake();
		Transform obj_line =myTransform.FindChild("obj_line");
		mat = obj_line.GetComponent<Renderer>().material;
		anim = obj_line.animation;
		particleObj = myTransform.FindChild("Particle System").gameObject;
		// Finds and activates the "Hit" collider at creation, so the wall blocks from the start.
		SetupCollider();
	}


	/// <summary>
	/// Left empty, and Start also destroys any DynamicGridObstacle in the children, so the wall
	/// registers no grid obstacle.
	/// </summary>
	public override void SetupDynamicGridObstacle()
	{
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		float a = myTransform.localScale.x;
		// Horizontal tiling follows the wall's x scale, e.g. a scale of 3 repeats the texture
		// three times across.
		mat.SetTextureScale("_MainTex", new Vector2(a, 0.125f));

		DynamicGridObstacle[] cs = GetComponentsInChildren<DynamicGridObstacle>();
		foreach(DynamicGridObstacle d in cs)
		{
			Destroy(d);
		}
	}

    protected override void Update()
	{
		base.Update();
		mat.SetTextureOffset("_MainTex", texs [offsetId]);
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		// Steps once per 0.05 seconds, keeping the remainder, so the eight offsets loop every 0.4
		// seconds; a long frame still advances only one step.
		if (timer > 0.05f)
		{
			offsetId ++;
			timer -= 0.05f;
		}

		// Wrapping here, before the next frame reads texs, keeps the index between 0 and 7.
		if (offsetId >= texs.Length)
		{
			offsetId = 0;
		}
	}

	public override void Open(bool withMessage = false)
	{
		particleObj.SetActive(false);
		if (anim != null)
		{
			anim.Play("open");
		}
		if (colli != null)
		{
			colli.gameObject.SetActive(false);
		}

		openingTimer = 0;
		closingTimer = 0;

		if (baseData != null)
		{
			var door = baseData as InGameManager.Door;
			if (null != door)
			{
				door.isOpen = true;
				// Openings and closings are counted separately on the door record.
				door.openCount++;
			}
		}
		if (withMessage)
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.wall_open);
		}
	}

	public override void Close(bool withMessage = false)
	{
		particleObj.SetActive(true);
		if (anim != null)
		{
			anim.Play("close");
		}
		// Reactivates the collider that Open deactivated.
		SetupCollider();

		openingTimer = 0;
		closingTimer = 0;

		if (baseData != null)
		{
			var door = baseData as InGameManager.Door;
			if (null != door)
			{
				door.isOpen = false;
				door.closeCount++;
			}
		}
		if (withMessage)
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.wall_open);
		}
	}

	private void SetupCollider()
	{
		if (colli == null)
		{
			// Cached after the first lookup.
			colli = myTransform.FindChild("Hit").GetComponent<MeshCollider>();
		}
		if (colli != null)
		{
			colli.gameObject.SetActive(true);
		}
	}
}
