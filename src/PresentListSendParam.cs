/*
 * Request body giving the page to fetch from the present list.
 */
using System.Collections.Generic;

/// <summary>
/// List API 送信データ
/// </summary>
public class PresentListSendParam
{
	public int page;    // 現在のリストページ
}
