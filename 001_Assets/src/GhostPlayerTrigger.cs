/*
 * Turns the player's touch on the ghost collider into the ghost's death animation. GhostPlayer
 * arms the collider once the recording ends, reads its state, and sets its layer.
 */
using UnityEngine;

public class GhostPlayerTrigger : MonoBehaviour
{
    [SerializeField]
    private Collider ghostCollider;
    [SerializeField]
    private GhostPlayer ghostPlayer;

    private void OnTriggerEnter(Collider other)
    {
        if (!GetColliderState())
        {
            return;
        }

        //hit by player
        PhysicalPlayer isPlayer = other.GetComponent<PhysicalPlayer>();

        if (!isPlayer)
            return;

        // Disabled before the call, so the hit fires only once and the finish wobble stops.
        SetCollider(false);

        ghostPlayer.TriggerDeath();
    }

    public void SetCollider(bool state)
    {
        ghostCollider.enabled = state;
    }

    public bool GetColliderState()
    {
        return ghostCollider.enabled;
    }

    public void SetLayer(int mask)
    {
        ghostCollider.gameObject.layer = mask;
    }
}
