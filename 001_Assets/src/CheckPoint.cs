/*
 * Records a level checkpoint the first time a trigger collider enters it. The identifier is built
 * from the owning piece's track index and data ID, and is sent with this transform's position and
 * rotation. ResetComponent re-arms it.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class CheckPoint : ResettableComponent {
    public Piece owner;

    private bool isChecked = false;

    public virtual void OnTriggerEnter(Collider other) {
        if (isChecked) {
            return;
        }

        if (owner != null) {
            // For example, track index 2 and data ID 7 give "2-7".
            string pieceIdentifier = string.Format("{0}-{1}", owner.trackContainer.Index.ToString(), owner.Data.ID);
            LevelManager.Instance.SetCheckPoint(pieceIdentifier, transform.position, transform.rotation);
            isChecked = true;
        } else {
            Debug.LogError("Piece containing checkpoint does not have an owner! Please set the reference in the prefab.");
        }
    }

    public override void ResetComponent()
    {
        isChecked = false;
    }
}
