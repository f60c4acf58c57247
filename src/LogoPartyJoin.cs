/*
 * Celebrates a card joining: plays the rank-up jingle, shows that card's character holding the
 * default rod under charaRoot, and once this object's animation stops, calls onComplete and
 * destroys itself.
 */
using UnityEngine;

public class LogoPartyJoin : MonoBehaviour {

	public CardModel.Param card;
	public System.Action onComplete;
	public GameObject charaRoot;
	public int charaId;

	// Use this for initialization
	void Start () {
		SoundManager.I.Play(SoundManager.JINGLE.Rankup, false);

		UnitModel.Param param = new UnitModel.Param();
		param.Card = this.card;
		param.Weapon = WeaponModel.GetDefaultWeapon(Refer.WeaponType.Rod);
		Player player = CharacterManager.I.PopOutGameCharacter(param, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("SystemGUI"));
		player.transform.parent = this.charaRoot.transform;
		player.transform.localPosition = new Vector3(0,-0.1f,-0.5f);
		// TargetRotate gets the same half turn about Y as the transform.
		player.transform.localRotation = player.TargetRotate = Quaternion.Euler(0, 180, 0);
		player.transform.localScale = Vector3.one * 0.75f;
	}
	
	// Update is called once per frame
	void Update () {
		// Checked each frame, so if no animation plays at all, completion happens on the first
		// Update.
		if( !animation.isPlaying ) {
			if( this.onComplete != null ) {
				this.onComplete();
			}
			GameObject.Destroy (this.gameObject);
		}
	}

}
