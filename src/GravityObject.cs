/*
 * Makes a rigidbody fall faster: while its vertical velocity is negative, each frame adds extra
 * gravity along the object's up axis, scaled by FallGravityCoefficient.
 */
using UnityEngine;

public class GravityObject : MonoBehaviour
{

    [SerializeField]
    private Rigidbody objrigidbody;
    [SerializeField]
    private float FallGravityCoefficient;

    // Update is called once per frame
    void Update()
    {
        GravityMultiplier();
    }

    //基础重力倍增器实现
    private void GravityMultiplier()
    {
        if (objrigidbody.velocity.y < 0)
        {
            // Physics.gravity.y is negative, so for an upright object a coefficient of 1 doubles
            // the downward acceleration on top of the engine's own gravity.
            objrigidbody.velocity += transform.up * Physics.gravity.y * Time.deltaTime * FallGravityCoefficient;
        }
    }
}
