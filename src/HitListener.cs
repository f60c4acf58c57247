/*
 * Relays trigger hits on this object to the registered character's BeHurt, passing this GameObject
 * and the entering collider; until SetSendCharacter is called, hits are ignored.
 */
using UnityEngine;

public class HitListener : MonoBehaviour
{
    private Character sendCharacter;

	void Start () {
        
	}
	
	void Update () {
        
	}

    public void SetSendCharacter(Character chara)
    {
        sendCharacter = chara;
    }

    void OnTriggerEnter(Collider collider)
    {
        // 当たり判定をおこなうのは主に攻撃を
        // 受けた側なので、このthisは攻撃を受けた側
        // コントローラが引数で送ってきてくれる
        // 自身の当たり判定に反応してくれるから
        // そこから後はキャラクタの方に任せる

        if (sendCharacter != null)
        {
            sendCharacter.BeHurt(this.gameObject, collider);
        }
    }
}
