/*
 * Turns the owner, or the GameObject named by who, toward a target, with the axes flagged in
 * ignore flattened out. OnEnter resolves the objects, and OnUpdate applies the direction once and
 * then finishes.
 */
using UnityEngine;

namespace AISystem.Actions
{
	[System.Serializable]
	[Category("Transform")]
	public class LookAtInverse : BaseAction
	{
		[StoreParameter(false, "Owner", typeof(GameObjectParameter))]
		public string who;
		
		[StoreParameter(true, typeof(GameObjectParameter))]
		public string target;
		
		public Vector3 ignore = Vector3.up;
		
		public Vector3 offset;
		
		private UnityEngine.GameObject mTarget;
		
		private UnityEngine.GameObject ownerGo;
		
		private Character chara;
		
		public LookAtInverse()
		{
		}
		
		public override void OnEnter()
		{
			// Kept from earlier entries once set.
			if( mTarget == null )
				mTarget = (( GameObjectParameter )owner.GetParameter( target )).Value;
			
			if( ownerGo == null )
				ownerGo = who == "Owner" || string.IsNullOrEmpty( who ) ? owner.gameObject : ((GameObjectParameter)owner.GetParameter(who)).Value;
			
			chara = ownerGo.GetComponent<Character>();
		}
		
		public override void OnUpdate()
		{
			if( mTarget != null && ownerGo != null )
			{
				// 無視する要素の位置を、オーナーから引っ張ってきて
				// 無視するべき方向を置き換える
				Vector3 tar = mTarget.transform.position;
				Vector3 own = ownerGo.transform.position;

				// Positive ignore components take the owner's value: with ignore up, owner (0,0,0)
				// and target (3,5,4) give (3,0,4), plus offset.
				tar.x = ignore.x > 0.0f ? own.x : tar.x;
				tar.y = ignore.y > 0.0f ? own.y : tar.y;
				tar.z = ignore.z > 0.0f ? own.z : tar.z;

				Vector3 vec = tar + offset - own;

				// A Character receives TargetRotate; other objects are rotated directly.
				if( chara != null )
				{
					chara.TargetRotate = Util.LookRotation( vec );
				}
				else
				{
					ownerGo.transform.rotation = Util.LookRotation( vec );
				}
			}
			
			Finish();
		}
	}
}
