/*
 * Request body listing the string IDs of the presents to receive.
 */
using System.Collections.Generic;

public class PresentReceiveSendParam
{
	public List<string> ids = new List<string>();   //!< 受け取りたいプレゼントIDリスト
}
