/*
 * Sets the label once at start to the message for this button's emotionType, picked from a fixed
 * six-entry array by the enum's integer value, so the enum order must match the array order.
 */
using UnityEngine;

public class UI_EmotionButton : MonoBehaviour {
	public Refer.EmotionType emotionType;
	public UILabel nameLabel;


	// Use this for initialization
	void Start () {
		Message.Common_msg[] messages = {
			Message.Common_msg.EMOTION_HANDWAVE,
			Message.Common_msg.EMOTION_BOWING,
			Message.Common_msg.EMOTION_BANZAI,
			Message.Common_msg.EMOTION_HIGHFIVE,
			Message.Common_msg.EMOTION_DOGEZA,
			Message.Common_msg.EMOTION_DISTRESS,
		};

		nameLabel.text = Singleton<MessageManager>.I.GetMessage(messages[(int)emotionType]);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
