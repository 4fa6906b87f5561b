/*
 * Spins its object by Angles degrees per second on each physics step. Setting Reset snaps it back
 * to no rotation once.
 */
using UnityEngine;


public class Tumble : MonoBehaviour {
    public Vector3 Angles;
    public bool Reset;

    void FixedUpdate() {
        if (Reset) {
            transform.localRotation = Quaternion.identity;
            Reset = false;
        }
        transform.Rotate(Angles * Time.deltaTime);
    }
}
