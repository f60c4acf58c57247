/*
 * Stages an evolution scene: the player's character and the evolved character are spawned under
 * one root, each plays a short clip then queues a long one, and the card and frame textures are
 * put on two materials. Setup does all of this in one call, and the spawned objects are kept in
 * charaObjects so OnDestroy can remove them along with this component.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_CharaEvoluActing : MonoBehaviour
{
    private List<GameObject> charaObjects = new List<GameObject>();

    #region SerializeField

    [SerializeField]
    private GameObject charaRoot;
    [SerializeField]
    private Material cardMaterial;
    [SerializeField]
    private Material frameMaterial;
    [SerializeField]
    private Animator cardAnimator;

    #endregion


    public void Setup(int rarity, CardModel.Param playerCard, GameObject playerPrefab, CardModel.Param charaCard, GameObject charaPrefab, Texture cardTexture, Texture  frameTexture)
    {
        // プレイヤーキャラ
        GameObject playerChara = LoadChara(playerPrefab);
        {
            // The player's clips take the _hero suffix and the evolved character's do not; each
            // clip is added under its own name so Play and CrossFadeQueued can find it.
            string animationName_s = Motion.GetAnimationNameByType(3, playerCard.motionType, 0) + "_s_hero";
            string animationName_l = Motion.GetAnimationNameByType(3, playerCard.motionType, 0) + "_l_hero";
            Animation playerAnimation = playerChara.GetComponent<Animation>();
            playerAnimation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animationName_s), animationName_s);
            playerAnimation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animationName_l), animationName_l);
            // Stop clears whatever the prefab was playing, so the short clip starts first and the
            // long one cross-fades in once it ends.
            playerAnimation.Stop();
            playerAnimation.Play(animationName_s);
            playerAnimation.CrossFadeQueued(animationName_l);
        }
        charaObjects.Add(playerChara);

        // 進化後キャラ
        GameObject nextChara = LoadChara(charaPrefab);
        {
            string animationName_s = Motion.GetAnimationNameByType(3, charaCard.motionType, 0) + "_s";
            string animationName_l = Motion.GetAnimationNameByType(3, charaCard.motionType, 0) + "_l";
            Animation nextAnimation = nextChara.GetComponent<Animation>();
            nextAnimation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animationName_s), animationName_s);
            nextAnimation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animationName_l), animationName_l);
            nextAnimation.Stop();
            nextAnimation.Play(animationName_s);
            nextAnimation.CrossFadeQueued(animationName_l);
        }
        charaObjects.Add(nextChara);

        // These assignments change the Material objects themselves, so every renderer sharing them
        // shows the new textures.
        cardMaterial.mainTexture = cardTexture;
        frameMaterial.mainTexture = frameTexture;
    }

    private GameObject LoadChara(GameObject prefab)
    {
        GameObject chara = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
        // Setting the parent keeps the world transform, so the local position, scale and rotation
        // are reset afterwards to put the character exactly at the root's origin.
        chara.transform.parent = charaRoot.transform;
        chara.transform.localPosition = Vector3.zero;
        chara.transform.localScale = Vector3.one;
        chara.transform.localRotation = Quaternion.identity;
        return chara;
    }

    void OnDestroy()
    {
        foreach (GameObject go in charaObjects)
        {
            DestroyObject(go);
        }
        charaObjects.Clear();
    }
}
