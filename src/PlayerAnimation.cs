/*
 * Connects gameplay to the Animator: other scripts set the three public flags, which are copied
 * each frame to the Walking, isOnAir and Rolling parameters, while one-shot animations go through
 * TriggerState. It also holds the attack and jump clips that PlayerMovement plays.
 */
using UnityEngine;
using Holylib.HolySoundEffects;

public class PlayerAnimation : MonoBehaviour
{
    [SerializeField]
    private Animator animator;
    [Space]
    public bool isWalking = false;
    public bool isOnAir = false;
    public bool isRolling = false;

    [Header("SFX")]
    public AudioClip AttackSFX;
    public AudioClip JumpSFX;

    // Update is called once per frame
    void Update()
    {
        PlayState();
    }

    public void PlayState() {
        animator.SetBool("Walking", isWalking);
        animator.SetBool("isOnAir", isOnAir);
        animator.SetBool("Rolling", isRolling);
    }

    public void TriggerState(string name) {
        animator.SetTrigger(name);

    }

    
}
