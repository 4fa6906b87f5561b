/*
 * Each frame, after all Update calls, turns this object so its forward axis points at the level's
 * main camera, keeping world up as up.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    private void LateUpdate()
    {
        if (SingleSceneSingleton<LevelManager>.Instance && SingleSceneSingleton<LevelManager>.Instance.MainCamera)
        {
            Vector3 direction = SingleSceneSingleton<LevelManager>.Instance.MainCamera.transform.position - this.transform.position;
            this.transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
        }
    }
}
