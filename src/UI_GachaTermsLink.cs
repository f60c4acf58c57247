/*
 * Opens one of three agreement notifications chosen by the pressed object's name, "Terms1" to
 * "Terms3"; any other name does nothing.
 */
using UnityEngine;

public class UI_GachaTermsLink : MonoBehaviour
{
    void Start()
    {
	
    }

    void Update()
    {
	
    }
    
    void OnButton(GameObject pressedObj)
    {
        switch (pressedObj.name)
        {
        case "Terms1":
            Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Crystal, null);
            break;
        case "Terms2":
            Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Syotori, null);
            break;
        case "Terms3":
            Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Kessai, null);
            break;
        }
    }
}
