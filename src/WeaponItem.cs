/*
 * Equipping adds AdditionalAttackPower to the player's EntityStats attackpower, which AttackPower
 * returns when damage is dealt.
 */
using UnityEngine;

public class WeaponItem : Item
{
    [SerializeField]
    private float AdditionalAttackPower;
    public override void EquipItemAbility()
    {
        FindObjectOfType<PlayerMovement>().gameObject.GetComponent<EntityStats>().attackpower += AdditionalAttackPower;
    }
}
