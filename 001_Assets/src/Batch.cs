/*
 * On Awake, statically batches every mesh under this object, or only the listed children when any
 * are assigned, with this object as the batch root.
 */
using UnityEngine;

public class Batch : MonoBehaviour {
    [SerializeField] private GameObject[] batchChildren;

	private void Awake () {

        if (batchChildren == null || batchChildren.Length == 0)
        {
            StaticBatchingUtility.Combine(this.gameObject);
        }
        else
        {
            StaticBatchingUtility.Combine(batchChildren,this.gameObject);
        }
	}
}
