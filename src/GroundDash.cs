/*
 * Ground slam: CTRL pressed in the air drives the body downward. When its speed later falls below
 * 2, the dash ends, every nearby entity except the player is damaged and knocked back, and a smoke
 * puff spawns.
 */
using UnityEngine;

public class GroundDash : MonoBehaviour
{
    [SerializeField]
    private PlayerMovement pm;
    [SerializeField]
    private Rigidbody rb;
    [SerializeField]
    private float DashSpeed;

    [SerializeField]
    private GameObject SmokePrefab;


    public bool isDashing = false;
    // Start is called before the first frame update
    void Start()
    {
        // Needs InputManager.Instance to be set before this Start runs.
        InputManager.Instance.OnPressCTRL += DoGroundDash;
    }

    public void DoGroundDash() {
        if (isDashing || pm.isOnGround()) {
            return;
        }
        isDashing = true;
        // Dividing by mass turns DashSpeed into a velocity change, e.g. DashSpeed 40 on mass 2
        // adds 20 downward.
        var force = Vector3.down * DashSpeed;
        // Set at once, so this frame's Update doesn't read the slow apex speed as the landing.
        rb.velocity += force / rb.mass;
    }

    // Update is called once per frame
    void Update()
    {
        // Any speed under 2 counts as the landing, whatever stopped the body.
        if (rb.velocity.magnitude < 2 && isDashing) {
            isDashing = false;
            var coll = Physics.OverlapSphere(transform.position, 1.5f);
            foreach (var c in coll) {
                if (c.tag == "Player")
                    continue;
                var entity = c.GetComponent<EntityStats>();
                if (entity) {
                    // Damage comes from this object's own EntityStats.
                    entity.TakeDamage(GetComponent<EntityStats>().AttackPower);

                    var force = entity.transform.position - transform.position;

                    // Knockback is 30 outward plus 17 upward; every entity hit must also carry
                    // EnemyMovement, which is called without a check.
                    force = force.normalized * 30;
                    force.y += 17;

                    c.GetComponent<EnemyMovement>().KnockBack(force);
                }
            }
            SmokeEffect();
        }
    }

    private void SmokeEffect() {
        Instantiate(SmokePrefab, transform.position - Vector3.up * 0.5f, Quaternion.identity);
    }
}
