/*
 * On start, saves a screenshot at normal size to Background.png in the persistent data folder and
 * logs the path.
 */
using System.IO;
using UnityEngine;


public class RenderBackground : MonoBehaviour {

    void Start() {
        MakeSnapShot("Background");
    }

    private void MakeSnapShot(string name) {
        string path = Path.Combine(Application.persistentDataPath, string.Format("{0}.png", name));
        ScreenCapture.CaptureScreenshot(path, 1);
        Debug.LogFormat("Screenshot saved at \"{0}\"", path);
    }
}
