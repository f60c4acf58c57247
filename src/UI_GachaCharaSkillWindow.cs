/*
 * Fills the leader-skill and action-skill name labels from a card, skipping any label that is not
 * assigned; Close hides the window.
 */
using UnityEngine;

public class UI_GachaCharaSkillWindow : MonoBehaviour
{
    [SerializeField]
    private UILabel leader;
    [SerializeField]
    private UILabel action;

    public void Setup(GachaMaster.CardAd card)
    {
        if (leader != null)
        {
            leader.text = card.lsName;
        }
        if (action != null)
        {
            action.text = card.as1Name;
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
