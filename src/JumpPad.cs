/*
 * Trampoline: anything with a Rigidbody that enters the trigger gets an impulse of JumpForce along
 * the pad's up axis, while the pad model stretches and springs back and a pitch-varied sound
 * plays.
 */
using UnityEngine;
using Holylib.HolySoundEffects;

public class JumpPad : Interactable
{
    [SerializeField]
    private GameObject Model;
    [SerializeField]
    private float JumpForce;
    [SerializeField]
    private AudioClip Trambolinsfx;
    public override void TakeAction(GameObject other)
    {
        // Impulse mode divides JumpForce by mass into an instant velocity change, e.g. 10 on mass
        // 1 adds 10 units per second.
        other.GetComponent<Rigidbody>().AddForce(transform.up * JumpForce, ForceMode.Impulse);
        // Cancelling and resetting first makes repeated bounces restart the stretch from normal
        // scale.
        Model.LeanCancel();
        Model.transform.localScale = Vector3.one;
        Model.LeanScale(new Vector3(1.5f, 3f, 1.5f), 0.1f)
            .setLoopPingPong(1)
            .setEaseInCirc();
        Trambolinsfx.PlaySFX().RandomPitchRange(-0.2f, 0.1f);
    }

    protected override void Update()
    {
        base.Update();
    }

}
