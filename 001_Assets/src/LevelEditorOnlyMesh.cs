/*
 * On each physics step, shows the listed renderers only while the level editor is open and not
 * testing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Utility script to enable and disable meshes in the level according to state of the editor.
/// </summary>
public class LevelEditorOnlyMesh : MonoBehaviour
{
    [SerializeField] private List<MeshRenderer> renderers = new List<MeshRenderer>();

    private bool? previousTestingState = null;
    private bool isEnabled = true;

    private void FixedUpdate () {
        if (isEnabled == false)
            return;

        // Outside the editor, the renderers are hidden once and the script stops working for good,
        // because isEnabled is never set back to true.
        if (LevelManager.Instance.IsLevelEditor == false) {
            for (int i = 0; i < renderers.Count; i++) {
                renderers[i].enabled = false;
            }

            isEnabled = false;
            return;
        }

        bool isTesting = LevelManager.Instance.IsLevelEditorTesting;

        // The null starting state forces the first pass to apply; after that, renderers change
        // only when the testing flag flips.
        if (previousTestingState.HasValue == false
            || isTesting != previousTestingState.Value) {
            previousTestingState = isTesting;

            for (int i = 0; i < renderers.Count; i++) {
                renderers[i].enabled = !isTesting;
            }
        }
    }
}
