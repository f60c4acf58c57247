/*
 * Small-size monster that sets up its shadow and sensor area once playing.
 */
using UnityEngine;

public class LowMonster : Monster
{
	//----------------------------------------------------------------------
	// 初期化
	//----------------------------------------------------------------------
	public LowMonster() : base()
	{
	}
	protected override void Awake()
	{
		base.Awake();
		// サイズ指定
		sizeType = SizeType.Small;
	}
	protected override void Start()
	{
		base.Start();

		if(Application.isPlaying) {
			SetupShadow();
			SetupSensorArea();
		}
	}
	protected virtual void SetupShadow()
	{
		// The Root object is added to shadows before the 0.4 setup; without a Root child, no
		// shadow is set up at all.
		Transform root = SearchTransform("Root");
		if(root==null) { return; }
		shadows.Add(root.gameObject);
		SetupShadow(0.4f);
	}

	// 状態遷移系
	public override void OnCompleteDead()
	{
		base.OnCompleteDead();
	}
}
