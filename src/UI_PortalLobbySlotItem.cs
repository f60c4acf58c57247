/*
 * Open and Close hooks for a free slot; UI_PortalPlayer calls Close when hiding one.
 */
using UnityEngine;


public class UI_PortalLobbySlotItem : MonoBehaviour
{
	public void Open()
	{
	}

	public void Close()
	{
	}
}
