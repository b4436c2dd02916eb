/*
 * Equipping raises the player's JumpCount, which gives one more jump before landing.
 */
using UnityEngine;

public class DoubleJumpItem : Item
{
    public override void EquipItemAbility()
    {
        FindObjectOfType<PlayerMovement>().JumpCount++;
    }

}
