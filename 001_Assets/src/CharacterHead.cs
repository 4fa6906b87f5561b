using UnityEngine;

/// <summary>
/// Marks the head bone of a character and holds the collider that stands for the head.
/// </summary>
public class CharacterHead : MonoBehaviour {
    /// <summary>
    /// Collider of the head.
    /// </summary>
    public SphereCollider Collider;
}
