/*
 * Drives screen feedback from player health: the death effect is set to the missing fraction, e.g.
 * 25 of 100 gives 0.75, and any decrease shakes the camera.
 */
using UnityEngine;

public class PlayerStats : EntityStats
{

    protected override void OnHealthChange(float diff)
    {


        EffectManager.Instance.SetDeathEffect((1 - Health/MaxHealth));

        if(diff < 0) {
            EffectManager.Instance.CamShake();

        }
    }

}
