/*
 * Shows either the locked or the unlocked mesh renderer according to Locked, skipping a missing
 * renderer. The setter refreshes only when the value changes, so the renderers keep their authored
 * state until then.
 */
using UnityEngine;

public class WorldLevelNodeGeometry : MonoBehaviour
{
    public bool Locked
    {
        get { return _Locked; }

        set
        {
            if (_Locked == value)
            {
                return;
            }

            _Locked = value;
            Refresh();
        }
    }

    [SerializeField]
    private bool _Locked;

    [SerializeField]
    private MeshRenderer LockedMesh;

    [SerializeField]
    private MeshRenderer UnlockedMesh;

    private void Refresh()
    {
        if (LockedMesh)
        {
            LockedMesh.enabled = _Locked;
        }

        if (UnlockedMesh)
        {
            UnlockedMesh.enabled = !_Locked;
        }
    }
}
