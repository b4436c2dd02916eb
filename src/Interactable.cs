/*
 * Base for trigger pickups and pads: any collider with a Rigidbody that enters the trigger calls
 * the virtual TakeAction with its GameObject, and subclasses override TakeAction.
 */
using UnityEngine;

public class Interactable : MonoBehaviour
{
    public virtual void TakeAction(GameObject player) {
    }
    private void OnTriggerEnter(Collider other) {
        if (other.GetComponent<Rigidbody>()) {
            TakeAction(other.gameObject);
        }
    }

    virtual protected void Update() {

    }
}
