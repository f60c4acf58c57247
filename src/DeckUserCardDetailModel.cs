/*
 * Card detail response: Param holds one CardDetail, created up front, whose fields come in sets
 * numbered 1 and 2, plus four lsNum values and several text fields.
 */
using System;

public class DeckUserCardDetailModel : global::BaseModel
{
	[Serializable]
	public class Param
	{
		public global::DeckUserCardDetailModel.CardDetail cardDetail = new global::DeckUserCardDetailModel.CardDetail();
	}

	[Serializable]
	public class CardDetail
	{
		public int cId;

		public int lsId;

		public int lsNum1;

		public int lsNum2;

		public int lsNum3;

		public int lsNum4;

		public int asSp1;

		public float asRange1;

		public int asCancel1;

		public int asRecast1;

		public int asHitFlg1;

		public int asSp2;

		public float asRange2;

		public int asCancel2;

		public int asRecast2;

		public int asHitFlg2;

		public string text = string.Empty;

		public string cvName = string.Empty;

		public string lsName = string.Empty;

		public string lsDesc = string.Empty;

		/// <summary>
		/// Defaults apply only to fields a parsed response leaves untouched: strings stay empty,
		/// asId1 and asId2 stay -1, and the other numbers stay 0.
		/// </summary>
		public int asId1 = -1;

		public string asDesc1 = string.Empty;

		public int asId2 = -1;

		public string asDesc2 = string.Empty;
	}

	public static string URL = "ajax/deck/usercarddetail";

	public global::DeckUserCardDetailModel.Param result = new global::DeckUserCardDetailModel.Param();
}
