using UnityEngine;

/// <summary>
/// Marks where the player starts on a start piece; its transform gives the start position and rotation.
/// </summary>
public class StartLine : MonoBehaviour {
}
