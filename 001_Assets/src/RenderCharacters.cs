/*
 * A coroutine spawns each configured character in turn, applies its materials and pose, saves a
 * screenshot named after it and then destroys it.
 */
using UnityEngine;


public sealed class RenderCharacters : MonoBehaviour {
    [SerializeField]
    private CharacterScriptable[] Characters;
    [SerializeField]
    private string[] Poses;

    void Start() {
        StartCoroutine(Render());
    }

    private System.Collections.IEnumerator Render() {
        Shader.SetGlobalVector(UphillRushHash.SHADER_UNIVERSALFLAME, Vector3.up * 0.5f);
        // Poses is read with the same index, so it needs at least as many entries as Characters.
        for (int i = 0; i < Characters.Length; i++) {
            GameObject newCharacter = Instantiate(Characters[i].Prefab);
            newCharacter.GetComponent<Character>().Skin.sharedMaterials = Characters[i].Materials;
            // With layer 1 at zero weight, only the other layers drive the pose.
            newCharacter.GetComponent<Animator>().SetLayerWeight(1, 0);
            newCharacter.GetComponent<Animator>().Play(Poses[i]);
            MakeSnapShot(Characters[i].Name);
            // The character stays alive for half a second so the requested capture includes it.
            yield return CoroutineUtil.WaitForSeconds(0.5f);
            Destroy(newCharacter);
        }
    }

    private void MakeSnapShot(string name) {
        string path = System.IO.Path.Combine(Application.persistentDataPath, string.Format("{0}.png", name));
        ScreenCapture.CaptureScreenshot(path, 1);
        Debug.LogFormat("Screenshot saved at \"{0}\"", path);
    }
}
