using UnityEngine;
using Holylib.HolySoundEffects;

public class EnemyMovement : MonoBehaviour
{
    public enum State { Chase, Dead }

    public Collider coll;
    public Rigidbody Enemyrigidbody;
    public GameObject EnemyModel;
    public State Enemystate = State.Chase;
    [SerializeField]
    private float MovementSpeed;
    [SerializeField]
    private float AttackRange;
    [SerializeField]
    private float AttackCooldown;
    [SerializeField]
    private AudioClip PinSFX;
    private float attackcooldown = 0;
    private PlayerMovement player;

    private void Start()
    {
        player = FindObjectOfType<PlayerMovement>();
    }

    void Update()
    {
        // A dead enemy neither chases nor hits.
        if (Enemystate == State.Dead || !player) {
            return;
        }
        var dir = player.transform.position - transform.position;
        dir.y = 0;
        Enemyrigidbody.AddForce(dir.normalized * MovementSpeed);

        if (attackcooldown > 0) {
            attackcooldown -= Time.deltaTime;
        }
        else if (dir.magnitude < AttackRange) {
            attackcooldown = AttackCooldown;
            player.GetComponent<EntityStats>().TakeDamage(GetComponent<EntityStats>().AttackPower);
        }
    }

    public void KnockBack(Vector3 force)
    {
        Enemyrigidbody.AddForce(force, ForceMode.Impulse);
    }

    public void Pinsfx()
    {
        PinSFX.PlaySFX();
        GetComponent<EntityStats>().DiePin();
    }
}
