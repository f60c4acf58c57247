/*
 * Places a weapon object under the pivot chosen by its weapon type, and starts the first Animation
 * found on this object or its children.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponGacha : MonoBehaviour {

    [SerializeField]
    public MeshRenderer m_MeshRendererLion;

    [SerializeField]
    public List<GameObject> m_ObjPivots;

    [SerializeField]
    public GameObject m_ObjRare;

    [SerializeField]
    public GameObject m_ObjNormal;

    [SerializeField]
    public GameObject m_ObjSuperRare;

    public GameObject GetWeaponParent(Refer.WeaponType weaponType) {
        // The enum value minus one is the list index, so a type with value 3 uses m_ObjPivots[2],
        // and a value of 0 throws.
        return m_ObjPivots[((int)weaponType - 1)];
    }

    public void AttachWeapon(GameObject objWeapon, Refer.WeaponType weaponType) {
        // 武器の親にアタッチ.
        GameObject objWeaponParent = GetWeaponParent(weaponType);
        // Setting the parent this way keeps the weapon's world position.
        objWeapon.transform.parent = objWeaponParent.transform;
    }

    public void Play() {
        Animation animation = GetComponentInChildren<Animation>();
        if( animation != null ) {
            animation.Play();
        }
    }

    // Update is called once per frame
    void Update () {
        
    }
}
