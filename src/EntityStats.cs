/*
 * Health, regeneration and death for a player or enemy. Writes to Health notify the virtual
 * OnHealthChange and trigger Die at zero. TakeDamage also restarts a regeneration delay and plays
 * hit feedback. There are three death paths: Die shrinks the object and destroys it; DieFlat
 * squashes it and leaves it in place; DiePin hides an enemy's model and puts a pin model in its
 * place. The shared died flag lets only the first death path that runs take effect.
 */
using UnityEngine;
using Holylib.HolySoundEffects;

public class EntityStats : MonoBehaviour
{
    public float MaxHealth = 100;
    public float attackpower = 10;
    [SerializeField]
    private GameObject model;
    private float health;
    public float Health {
        set {
            // OnHealthChange runs before the field is stored, so overrides that read Health see
            // the old value; diff is the new value minus the old one and is negative for damage.
            OnHealthChange(value - health);
            health = value;
            // Any drop to zero or below is clamped to 0 and calls Die.
            if (health <= 0) {
                health = 0;
                Die();
            }
        }
        get {
            return health;
        }
    }
    public float AttackPower {
        get {
            return attackpower;
        }
    }
    /// <summary>
    /// RegenerateTime is the delay that each surviving hit restarts; regeneratetime is the
    /// countdown that Update reads.
    /// </summary>
    private float RegenerateTime = 5;
    private float regeneratetime;
    [SerializeField]
    private AudioClip TakeHitSFX;
    [SerializeField]
    private AudioClip DieSFX;
    [SerializeField]
    private GameObject DieParticle;
    private bool died = false;

    [SerializeField]
    private GameObject PinModel;
    private float pintime;
    private GameObject PinModelOnEnemy;


    protected void Start()
    {
        health = MaxHealth;
    }


    protected void Update()
    {
        // After a hit, regeneration waits RegenerateTime seconds (5), then restores 10 health per
        // second up to MaxHealth, until death.
        if (regeneratetime > 0) {
            regeneratetime -= Time.deltaTime;
            return;
        }

        else {
            if (Health < MaxHealth && !died) {
                // Regeneration goes through the property, so OnHealthChange fires every frame with
                // a small positive diff.
                Health += 10 * Time.deltaTime;
                // Clamping through the property sends the trimmed overshoot to OnHealthChange as a
                // negative diff, e.g. 100.4 set back to 100 gives -0.4.
                if (health > MaxHealth) {
                    Health = MaxHealth;
                }
            }
        }
    }
    protected virtual void OnHealthChange(float diff)
    {
    }
    public virtual bool TakeDamage(float dmg)
    {
        // A killing hit returns false and skips the regeneration delay and the hit effects; true
        // means the entity survived.
        Health -= dmg;
        if (Health <= 0) {
            return false;
        }
        regeneratetime = RegenerateTime;

        // Resetting scale and cancelling running tweens before the squash keeps overlapping hits
        // from stacking scale; the single ping-pong returns the model to scale one.
        model.transform.localScale = Vector3.one;
        model.LeanCancel();
        model.LeanScale(new Vector3(1.5f, 0.5f, 1.2f), 0.1f)
            .setLoopPingPong(1);
        if (TakeHitSFX) { 
            TakeHitSFX.PlaySFX().RandomPitchRange(-0.4f,0.2f);
        }
        return true;
       

    }
    /// <summary>
    /// Plays the sound and particle, then shrinks the model to zero over 0.2 s and destroys the
    /// whole GameObject when the tween completes.
    /// </summary>
    public void Die()
    {if (died) {
            return;
        }
        died = true;
        if (DieSFX) {
            DieSFX.PlaySFX();
        }
        Instantiate(DieParticle, transform.position, Quaternion.identity);
        model.LeanScale(Vector3.zero, 0.2f)
            .setOnComplete(() => {
                Destroy(gameObject);
            });
        
        


    }

    /// <summary>
    /// Writes the health field directly, so neither Die nor OnHealthChange runs. The model is
    /// squashed and lowered. For enemies, collision is turned off, the body is frozen and the state
    /// becomes Dead, and the object stays in the scene.
    /// </summary>
    public void DieFlat()
    {

        if (died) {
            return;
        }
        died = true;
        health = 0;
        if (DieSFX) {
            DieSFX.PlaySFX();
        }
        Instantiate(DieParticle, transform.position, Quaternion.identity);
        model.LeanScale(new Vector3(2, 0.01f, 2), 0.1f);
        model.LeanMoveLocalY(-0.5f, 0.1f);
        if (GetComponent<EnemyMovement>()) {
            GetComponent<EnemyMovement>().coll.enabled = false;
        }
        if (GetComponent<EnemyMovement>()) {
            GetComponent<EnemyMovement>().Enemyrigidbody.constraints = RigidbodyConstraints.FreezeAll;
        }
        if (GetComponent<EnemyMovement>()) {
            GetComponent<EnemyMovement>().Enemystate = EnemyMovement.State.Dead;
        }




    }
    /// <summary>
    /// Unlike the other deaths, this one plays no sound or particle; on enemies it hides EnemyModel
    /// and spawns PinModel 0.6 units below the enemy with its rotation.
    /// </summary>
    public void DiePin()
    {
        if (died) {
            return;
        }
        if (pintime > 5) {
            return;
        }

        died = true;
        pintime = 20;
        health = 0;


        var enemy = GetComponent<EnemyMovement>();
        if (enemy) {
            enemy.coll.enabled = false;
            enemy.Enemyrigidbody.constraints = RigidbodyConstraints.FreezeAll;
            enemy.Enemystate = EnemyMovement.State.Dead;
            enemy.EnemyModel.SetActive(false);
            PinModelOnEnemy = Instantiate(PinModel, enemy.transform.position - Vector3.up * 0.6f, enemy.transform.rotation);
        }
        







    }
}
