using UnityEngine;

/// <summary>
/// Handles collision demise of a player when his head object collides with the level.
/// </summary>
[RequireComponent(typeof(Collider))]
public class HitHeadEnforcer : MonoBehaviour {
    private void OnTriggerEnter (Collider other) {
        Die();
    }

    private void OnCollisionEnter (Collision collision) {
        Die();
    }

    private void Die () {
        LevelManager.Instance.PhysicalPlayer.Character.OnHitHead();
    }
}
