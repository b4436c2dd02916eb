/*
 * Player controller. Input events drive camera-relative movement, jumps with a budget refilled on
 * landing, and a sphere-overlap melee attack; Update syncs ground state, cooldown and animation
 * flags. Input bindings live in ApplyMovementActions and CancelMovementActions, so items and the
 * unicycle can add handlers, or suspend all control and restore it later. Rolling, entered by Roll
 * and left by UnRoll, speeds movement, loops a sound and knocks back nearby enemies every frame.
 */
using UnityEngine;
using Holylib.HolySoundEffects;

public class PlayerMovement : MonoBehaviour
{
    public Collider PlayerCollider;
    public GameObject PlayerModel;
    public Transform PlayerCamera;
    public Rigidbody PlayerRigidbody;
    public PlayerAnimation PlayerAnimations;
    public Transform GroundCheck;
    public Collider AttackCollider;

    [Header("Properties")]
    public float MovementSpeed;
    public float JumpSpeed;
    public float TurnSpeed;
    public float MovementSpeedMultiplier = 1;
    /// <summary>
    /// JumpCount is the total number of jumps per landing, counting the ground jump; jumpcount is
    /// the remaining budget and is refilled every frame on the ground.
    /// </summary>
    public int JumpCount = 1;
    private int jumpcount;
    private float AttackCooldown = 0.1f;



    public bool isRolling = false;
    private Vector3 Lastmovementforce;
    /// <summary>
    /// Every handler added to Apply needs a matching removal in Cancel, as Start and BowlingItem
    /// do, or re-applying binds it twice.
    /// </summary>
    public System.Action CancelMovementActions;
    public System.Action ApplyMovementActions;


    [SerializeField]
    private AudioClip RollStartSFX;
    [SerializeField]
    private AudioClip RollSFX;
    [SerializeField]
    private AudioClip RollEndSFX;

    private SoundSource rollsound;


    private float attackCooldown = 0;
    private void Start()
    {
        CancelMovementActions += () => { InputManager.Instance.OnMovement -= Move; };
        CancelMovementActions += () => { InputManager.Instance.OnPressSpace -= Jump; };
        CancelMovementActions += () => { InputManager.Instance.OnMouseLeft -= NormalAttack; };
        // Cancel also zeroes velocity and the last movement, so the walking flag clears once
        // control is suspended.
        CancelMovementActions += () => { PlayerRigidbody.velocity = Vector3.zero; };
        CancelMovementActions += () => { Lastmovementforce = Vector3.zero; };

        ApplyMovementActions += () => { InputManager.Instance.OnMovement += Move; };
        ApplyMovementActions += () => { InputManager.Instance.OnPressSpace += Jump; };
        ApplyMovementActions += () => { InputManager.Instance.OnMouseLeft += NormalAttack; };
        ApplyMovementActions.Invoke();

        jumpcount = JumpCount;
    }
      
    public void Move(float hor ,float ver) {
 
        // Forward comes from the camera's parent and right from the camera itself; normalizing
        // makes diagonal input as fast as straight input.
        var targetdir = (((PlayerCamera.transform.parent.forward * ver) + (PlayerCamera.transform.right * hor)));
        targetdir = targetdir.normalized * MovementSpeed * MovementSpeedMultiplier;

        // Stored for Update's walking flag.
        Lastmovementforce = targetdir;
        PlayerRigidbody.AddForce(targetdir);

        if(targetdir != Vector3.zero) {
            TurnHead(targetdir);
        }

        // The roll loop starts once while rolling with input, and stops on the first call where
        // either is missing.
        if (isRolling && targetdir != Vector3.zero) {
            if (!rollsound) {
                rollsound = RollSFX.PlaySFX().SetLoop(true);
            }
        } 
        else
            if(rollsound != null) {
            rollsound.StopSFX();
            rollsound = null;
        }
    }
    public void TurnHead(Vector3 dir) {
        PlayerModel.transform.rotation = Quaternion.RotateTowards(PlayerModel.transform.rotation, Quaternion.LookRotation(dir, Vector3.up), Time.deltaTime * TurnSpeed);
    } 





    public void Update()
    {
        // Leaving the ground ends any roll; touching it refills the jump budget.
        if (!isOnGround()) {
            UnRoll();
        }
        else {
            jumpcount = JumpCount;
        }

        if(attackCooldown > 0) {
            attackCooldown -= Time.deltaTime;
        }
        PlayerAnimations.isOnAir = !isOnGround();
        PlayerAnimations.isWalking = Lastmovementforce != Vector3.zero;
        PlayerAnimations.isRolling = isRolling;

        RollKnockback();



    }

    public void Jump() {
       
        // With JumpCount 2: a ground jump leaves the budget at 2, the first air jump drops it to 1
        // and jumps, and a second air jump drops it to 0 and returns. With JumpCount 1, no air
        // jump is possible.
        if (!isOnGround() && jumpcount > 0) {
            jumpcount--;
        }
        if(jumpcount < 1) {
            return;
        }
        // Zeroing vertical velocity first makes every jump reach the same height whatever the
        // falling speed.
        PlayerRigidbody.velocity = new Vector3(PlayerRigidbody.velocity.x, 0, PlayerRigidbody.velocity.z);
        PlayerRigidbody.AddForce(Vector3.up * JumpSpeed, ForceMode.Impulse);
        PlayerAnimations.JumpSFX.PlaySFX().RandomPitchRange(-0.2f, 0.2f);

    }

    public bool isOnGround() {
        // Ground is any non-trigger collider on layer 6 within 0.4 units of GroundCheck.
        var colliders = Physics.OverlapSphere(GroundCheck.position, 0.4f);
        foreach(var c in colliders) {
            if(c.gameObject.layer == 6 && !(c.isTrigger)) {
                return true;
            }
        }
        return false;
    }

    public void Roll() {
        if (!isOnGround()) {
            return;
        }
        RollStartSFX.PlaySFX();
        isRolling = true;
        // Rolling moves 1.5 times as fast until UnRoll resets the multiplier.
        MovementSpeedMultiplier = 1.5f;
    }

    public void UnRoll() {
        if (isRolling) {
            RollEndSFX.PlaySFX();
        }
        isRolling = false;
        MovementSpeedMultiplier = 1;
    }

    private void NormalAttack() {
        // Blocked while rolling and for AttackCooldown (0.1 s) after each swing, which Update
        // counts down.
        if (isRolling || attackCooldown > 0)
            return;
        attackCooldown = AttackCooldown;
        PlayerAnimations.AttackSFX.PlaySFX().RandomPitchRange(-0.2f, 0.2f);
        PlayerAnimations.TriggerState("NormalAttack");
        // AttackCollider must be a SphereCollider; its position and radius define the hit area.
        var coll = Physics.OverlapSphere(AttackCollider.transform.position, ((SphereCollider)AttackCollider).radius);
        foreach(var c in coll) {
            if (c.tag == "Player")
                continue;
            var entity = c.GetComponent<EntityStats>();
            if (entity) {
                entity.TakeDamage(GetComponent<EntityStats>().AttackPower);
                
                var force = entity.transform.position - transform.position;

                // Knockback is 40 outward plus 17 upward, e.g. an enemy 3 units along +x gets (40,
                // 17, 0).
                force = force.normalized * 40;
                force.y += 17;

                entity.gameObject.GetComponent<EnemyMovement>().KnockBack(force);
            }
        }
    }
    
    /// <summary>
    /// Roll contact deals no damage; it knocks back and calls Pinsfx on every enemy within 1.5
    /// units, every frame the roll lasts.
    /// </summary>
    private void RollKnockback() {
        if (isRolling) {
            var coll = Physics.OverlapSphere(transform.position , 1.5f);
            foreach (var c in coll) {
                if (c.tag == "Player")
                    continue;
                var entity = c.GetComponent<EntityStats>();
                if (entity) {


                    var force = entity.transform.position - transform.position;

                    force = force.normalized * 40;
                    force.y += 17;

                    c.gameObject.GetComponent<EnemyMovement>().KnockBack(force);
                    c.gameObject.GetComponent<EnemyMovement>().Pinsfx();
                }
            }
        }
    }




}
