/*
 * Pickup base. The model spins and bobs. When the Player-tagged object touches it, the item goes
 * to InventoryManager, the next wave spawns and the pickup is destroyed. Subclasses put their
 * effect in EquipItemAbility.
 */
using UnityEngine;

public class Item : Interactable
{
    public ItemType itemtype;

    public GameObject ItemModel;
    [SerializeField]
    private GameObject modelParent;
    private void Awake()
    {
        // One full turn every 4 seconds, repeating, while the model bobs toward local Y 0.1 over 2
        // seconds and back.
        modelParent?.LeanRotateAround(Vector3.up, 360, 4).setLoopClamp();
        modelParent?.LeanMoveLocalY(0.1f, 2).setLoopPingPong().setEaseInBounce();
    }

    public override void TakeAction(GameObject player)
    {
        if (player.tag != "Player") {
            return;
           
        }
        InventoryManager.Instance.EquipItem(this);
        GlobalManager.instance.SpawnNextWave();
        Destroy(this.gameObject);
        
    }

    public virtual void EquipItemAbility()
    {
    }

   
}
