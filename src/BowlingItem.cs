/*
 * Equipping this item binds rolling to the player: the player's current controls are cancelled,
 * shift press and release are added as Roll and UnRoll to both binding delegates, and everything
 * is applied again.
 */
using UnityEngine;

public class BowlingItem : Item
{

   

    public override void EquipItemAbility()
    {
        var pm = FindObjectOfType<PlayerMovement>();
        pm.CancelMovementActions();
        // Adding to both delegates keeps rolling bound and unbound together with the other
        // controls, for example when the unicycle suspends and later restores them.
        pm.ApplyMovementActions += () => { InputManager.Instance.OnPressShift += pm.Roll; };
        pm.ApplyMovementActions += () => { InputManager.Instance.OnUnPressShift += pm.UnRoll; };
        pm.CancelMovementActions += () => { InputManager.Instance.OnPressShift -= pm.Roll; };
        pm.CancelMovementActions += () => { InputManager.Instance.OnUnPressShift -= pm.UnRoll; };

        pm.ApplyMovementActions();
    }
}
