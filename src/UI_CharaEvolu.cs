/*
 * Builds the evolution scene when opened. It stops the music, plays a jingle, and loads the hero's
 * and the evolving card's models. It then loads the card art and rarity frame, instantiates the
 * acting prefab and passes everything to its Setup. Only after that does it listen for short taps,
 * which switch to the town scene. OnDestroy removes that listener and destroys the acting object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_CharaEvolu : UIController {
	UI_CharaEvoluActing evoluActing=null;

	public override void Open(System.Action<bool> onComplete) {
		StartCoroutine(OpenImp(onComplete));
	}

	IEnumerator OpenImp(System.Action<bool> onComplete) {
		// Opening again destroys any earlier acting object, so only one exists at a time.
		if(null!=evoluActing) {
			Object.Destroy(evoluActing.gameObject);
		}
		evoluActing=null;

		Singleton<SoundManager>.I.StopBGM();
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Awake);		

		var playerCard=Singleton<GlobalDataManager>.I.m_Player.GetHeroUnit().Card;
		// The evolving card is the first stock card whose cardId equals the town's EvoluCardId.
		var charaCard=Singleton<GlobalDataManager>.I.m_Player.stockCards.Find((o)=>{return o.cardId==Singleton<TownManager>.I.EvoluCardId;});

		var charaCards=new List<CardModel.Param>();
		charaCards.Add(playerCard);
		charaCards.Add(charaCard);
		// Both cards' models must finish loading before LoadPlayerPrefab is asked for their
		// prefabs.
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadCardModels(charaCards,null));
		GameObject playerPrefab=Singleton<CharacterManager>.I.LoadPlayerPrefab(playerCard.modelId) as GameObject;
		GameObject charaPrefab=Singleton<CharacterManager>.I.LoadPlayerPrefab(charaCard.modelId) as GameObject;

		string charaTexturePath=charaCard.GetImagePath(CardModel.Param.ImageKind.Evol);
		string frameTexturePath=CardModel.Param.GetEvolFrameImagePath(charaCard.rarity);

		var paths=new List<string>();
		paths.Add(charaTexturePath);
		paths.Add(frameTexturePath);
		AssetsModel assets=null;
		// The callback stores the loaded set, whose results are keyed by the same path strings
		// that were requested.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths,this,(a)=>{
				assets=a;
			}));

		Texture charaTexture=assets.results[charaTexturePath].asset as Texture;
		Texture frameTexture=assets.results[frameTexturePath].asset as Texture;

		Texture texture=null;
		Singleton<ResourceManager>.I.LoadAsyncRequest(charaCard.GetImagePath(CardModel.Param.ImageKind.Evol),this,(a)=>{
			texture=a.asset as Texture;
		});
		while(null==texture) {
			yield return new WaitForEndOfFrame();
		}

		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync("OutGame/CharaEvolu/CharaEvolu.prefab",this,(asset)=>{
			GameObject go=Object.Instantiate(asset.asset) as GameObject;
			evoluActing=go.GetComponent<UI_CharaEvoluActing>();			
			evoluActing.Setup(charaCard.rarity,playerCard,playerPrefab,charaCard,charaPrefab,charaTexture,frameTexture);
		}));

		// The tap handler is added only after Setup, so taps made while loading do not leave the
		// scene.
		Gesture.onShortTapE+=OnShortTap;

		if(null!=onComplete) {
			onComplete(true);
		}
	}

	void OnShortTap(Vector2 screen_pos) {
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Town);
	}

	void OnDestroy() {
		// The handler is removed so later taps no longer reach this destroyed component.
		Gesture.onShortTapE-=OnShortTap;

		if(null!=evoluActing) {
			Object.Destroy(evoluActing.gameObject);
		}
		evoluActing=null;
	}
}
