/*
 * Writes a card's maximum HP, SP, attack, defence, hit and agility into their labels.
 */
using UnityEngine;

public class UI_GachaCharaParameterWindow : MonoBehaviour
{
    [SerializeField]
    private GameObject root;

    [SerializeField]
    private UILabel hp;
    [SerializeField]
    private UILabel sp;
    [SerializeField]
    private UILabel atk;
    [SerializeField]
    private UILabel def;
    [SerializeField]
    private UILabel hit;
    [SerializeField]
    private UILabel agi;
    /// <summary>
    /// Each label is null-checked, so stats whose label is unassigned are skipped.
    /// </summary>
    public void Setup(GachaMaster.CardAd card)
    {
        if (hp != null)
        {
            hp.text = card.maxHp.ToString();
        }
        if (sp != null)
        {
            sp.text = card.maxSp.ToString();
        }
        if (atk != null)
        {
            atk.text = card.maxAtk.ToString();
        }
        if (def != null)
        {
            def.text = card.maxDef.ToString();
        }
        if (hit != null)
        {
            hit.text = card.maxHit.ToString();
        }
        if (agi != null)
        {
            agi.text = card.maxAgi.ToString();
        }
    }

    /// <summary>
    /// Deactivates this component's own object, not the root field.
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
