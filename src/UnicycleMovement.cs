/*
 * Rideable unicycle. While empty, it polls its seat every 0.2 s for the Player-tagged object. It
 * seats that player by parenting and freezing it, suspends the player's own controls and routes
 * movement and space input to itself. Riding pushes the unicycle's rigidbody in camera-relative
 * directions, spins the wheel, loops a sound and knocks back nearby enemies; wide unicycles also
 * flatten them. Space dismounts the rider, restoring its physics and controls and launching it
 * upward. Player is the shared state: null means free, set means ridden.
 */
using UnityEngine;
using Holylib.HolySoundEffects;

public class UnicycleMovement : MonoBehaviour
{
    /// <summary>
    /// CoolDown is the poll interval and cooldown its countdown, so the seat overlap runs at most
    /// about five times a second.
    /// </summary>
    private float CoolDown = 0.2f;
    [SerializeField]
    private SphereCollider SeatCollider;
    [SerializeField]
    private Rigidbody UnicycleRigidbody;
    [SerializeField]
    private GameObject Model, WheelObj;
    private PlayerMovement Player;
    [SerializeField]
    private float movementSpeed;
    [SerializeField]
    private bool isWide;
    private float cooldown = 0;



    [SerializeField]
    private AudioClip UnicycleStart;

    [SerializeField]
    private AudioClip Unicycleloop;

    private float t = 0;
    private SoundSource soundsource;
    // Update is called once per frame
    void Update()
    {
        // Seat polling stops while ridden.
        if (Player) {
            return;
        }
        if(cooldown <= 0) {
            cooldown = CoolDown;
            var coll = Physics.OverlapSphere(SeatCollider.transform.position, SeatCollider.radius);

            foreach (var c in coll) {
                if(c.tag != "Player") {
                    continue;
                }
                // The Player-tagged collider must carry PlayerMovement.
                SeatPlayer(c.gameObject.GetComponent<PlayerMovement>());
            }
        }
        else {
            cooldown -= Time.deltaTime;
        }

    
    }

    public void UnicycleMove(float hor , float ver) {
        var targetdir = (((Player.PlayerCamera.transform.parent.forward * ver) + (Player.PlayerCamera.transform.right * hor)));
        // Speed is movementSpeed in every direction; no input gives a zero vector, which stops the
        // sound instead of pushing.
        targetdir = targetdir.normalized * movementSpeed;
        if(targetdir != Vector3.zero) {
            UnicycleRigidbody.AddForce(targetdir);
            // t grows only while moving; the wheel angle is t times 360, one turn per second of
            // riding, e.g. 90 degrees after 0.25 s.
            t += Time.deltaTime;
            Model.transform.rotation = Quaternion.RotateTowards(Model.transform.rotation, Quaternion.LookRotation(targetdir, Vector3.up), Time.deltaTime * Player.TurnSpeed);

            WheelObj.transform.localRotation = Quaternion.Euler(0, t * 360, 0);
            // Knockback is checked only on frames with movement input.
            KnockBack();

            if (!soundsource) {
                soundsource = Unicycleloop.PlaySFX().SetLoop(true);
            }
        }


        else if (soundsource) {
            soundsource.StopSFX();
            soundsource = null;
        }
    }

    private void SeatPlayer(PlayerMovement player) {
        player.PlayerCollider.isTrigger = true;
        player.transform.position = SeatCollider.transform.position + Vector3.up * 0.3f;
        player.transform.SetParent(SeatCollider.transform);
        // FreezePosition stops the player's rigidbody from moving by itself while parenting
        // carries it with the seat.
        player.PlayerRigidbody.constraints = RigidbodyConstraints.FreezePosition;
        Player = player;
        player.TurnHead(transform.forward);
        // Removes the player's bindings and zeroes its velocity, so only UnicycleMove and
        // ReleasePlayerOutSeat receive input while riding.
        player.CancelMovementActions();
        InputManager.Instance.OnMovement += UnicycleMove;
        InputManager.Instance.OnPressSpace += ReleasePlayerOutSeat;
        UnicycleStart.PlaySFX().RandomPitchRange(-0.2f, 0.1f);
    }

    private void ReleasePlayerOutSeat() {
        Player.PlayerRigidbody.constraints = RigidbodyConstraints.None;
        
        // Constraints end as FreezeRotation, keeping the player upright.
        Player.PlayerRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
        Player.PlayerCollider.isTrigger = false;
        InputManager.Instance.OnMovement -= UnicycleMove;
        InputManager.Instance.OnPressSpace -= ReleasePlayerOutSeat;
        // Also restores handlers that items added to ApplyMovementActions, such as rolling.
        Player.ApplyMovementActions();
        Player.transform.SetParent(null);
        // Unparenting comes before the upward impulse of 20 so the player flies free. Player is
        // cleared last because the lines above read it, and clearing it reopens seat polling.
        Player.PlayerRigidbody.AddForce(transform.up * 20, ForceMode.Impulse);
        Player = null;

        if (soundsource) {
            soundsource.StopSFX();
            soundsource = null;
        }
    }


    private void KnockBack() {
        var coll = Physics.OverlapSphere(transform.position, 1.5f);
        foreach (var c in coll) {
            if (c.tag == "Player")
                continue;
            var entity = c.GetComponent<EntityStats>();
            if (entity) {
                // Only living entities are pushed: 30 outward plus 17 upward, e.g. (30, 17, 0) for
                // one along +x. With isWide they also die flat, which zeroes health and ends
                // further pushes.
                if (entity.Health > 0) {

                    var force = entity.transform.position - transform.position;

                    force = force.normalized * 30;
                    force.y += 17;

                    c.GetComponent<EnemyMovement>().KnockBack(force);
                    if (isWide) {
                        entity.DieFlat();
                    }
                }
            }
        }
    }
}
