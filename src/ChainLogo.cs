/*
 * Shows a chain count as a row of digit sprites cloned from a hidden template, followed by an
 * exclamation sprite. Each SetupNumber call rebuilds the digits and pulses the number root. A
 * count of 1 also slides the logo in from the left, and a count of zero or less destroys the
 * digits and hides the object. SetColor relies on the sprite cached in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChainLogo : MonoBehaviour {
	private List<UISprite> numberSprites = new List<UISprite>();
	private int number;
	
	private UISprite spr;
	
	[SerializeField]	private Transform numRoot;
	[SerializeField]	private UISprite numberSprBase;
	[SerializeField]	private UISprite exclamationSpr;
	
	private Shader gradationFontShader;
	void Awake() {
		spr = GetComponent<UISprite>();
		// The template stays hidden; only its clones are shown.
		numberSprBase.gameObject.SetActive(false);
	}
	
	public void SetupNumber(int number_) {
		number = number_;
		// The activeInHierarchy check skips the cleanup when the logo is already hidden.
		if(number <= 0) {
			if(gameObject.activeInHierarchy) {
				numberSprites.ForEach(delegate(UISprite spr){Destroy(spr.gameObject);});
				numberSprites.Clear();
				gameObject.SetActive(false);
			}
			return;
		}
		
		int tempNum = number;
		List<int> digits = new List<int>();
		// Digits are collected least significant first, so 305 gives [5, 0, 3].
		while(tempNum > 0) {
			digits.Add(tempNum % 10);
			tempNum /= 10;
		}
		
		// Clones are added, or removed from the front, until there is one sprite per digit. All of
		// them are renamed below, so it does not matter which ones are removed.
		while (numberSprites.Count != digits.Count) {
			if(numberSprites.Count < digits.Count) {
				GameObject go = (GameObject)Instantiate(numberSprBase.gameObject);
				go.SetActive(true);
				numberSprites.Add(go.GetComponent<UISprite>());
			}
			else {
				Destroy(numberSprites[0].gameObject);
				numberSprites.RemoveAt(0);
			}
		}
		
		
		int i = 0;
		float totalWidth = 0;
		for(i = 0; i < digits.Count; i ++) {
			// Digits are read backwards so the sprites run left to right, most significant first.
			numberSprites[i].spriteName = "logo_chain_" + digits[digits.Count - 1 - i];
			numberSprites[i].MakePixelPerfect();
			numberSprites[i].transform.parent = numberSprBase.transform.parent;
			// Each digit starts where the previous digit's pixel-perfect width ended.
			numberSprites[i].transform.localPosition = Vector3.right * totalWidth;
			numberSprites[i].transform.localScale = Vector3.one;
			totalWidth += numberSprites[i].width;
		}
		exclamationSpr.transform.localPosition = Vector3.right * totalWidth;
		
		// Only the first chain slides in, from 500 units to the left, over 0.25 seconds.
		if(number == 1) {
			transform.localPosition = new Vector3(-500, 0, 0);
			gameObject.SetActive(true);
			iTween.MoveTo(gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "time", 0.25f));
		}
		else {
			
		}
		
		// Every call pops the number from 110% back to normal size.
		numRoot.localScale = Vector3.one * 1.10f;
		iTween.ScaleTo(numRoot.gameObject, iTween.Hash("scale", Vector3.one, "islocal", true, "time", 0.25f));
	}
	
	public void SetColor(Color mainColor, Color subColor) {
		// The logo keeps its own RGB and copies only the alpha.
		spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, mainColor.a);
		
		
		foreach(UISprite numSpr in numberSprites) {
			numSpr.color = mainColor;
		}
		exclamationSpr.color = mainColor;
		
	}
	
}
