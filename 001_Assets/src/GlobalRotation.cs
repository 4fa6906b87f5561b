using UnityEngine;

/// <summary>
/// A component that forces a global rotation
/// </summary>
public class GlobalRotation : MonoBehaviour
{
    [SerializeField]
    private Vector3 rotation = Vector3.zero;

    private void Update()
    {
        if (this.transform.hasChanged)
        {
            this.transform.rotation = Quaternion.Euler(this.rotation);
            this.transform.hasChanged = false;
        }
    }
}
