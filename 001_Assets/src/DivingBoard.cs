/*
 * Pushes each collider's attached rigidbody upward with a steady force of Strength for every
 * physics step it stays in the trigger.
 */
using UnityEngine;

public class DivingBoard : MonoBehaviour
{
    public float Strength;

    private void OnTriggerStay(Collider collider)
    {
        if (collider.attachedRigidbody)
        {
            collider.attachedRigidbody.AddForce(Vector3.up * this.Strength, ForceMode.Force);
        }
    }
}
