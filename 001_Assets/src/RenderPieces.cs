/*
 * Steps through Pieces one at a time. Start spawns the first piece, and each Return press saves a
 * screenshot of the current piece, destroys it and spawns the next.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


public sealed class RenderPieces : MonoBehaviour {
    [SerializeField]
    private Piece[] Pieces;

    private Piece currentPiece;
    private int currentIndex = 0;

    void Start() {
        StartCoroutine(NextPiece());
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Return)) {
            StartCoroutine(NextPiece());
        }
    }

    private System.Collections.IEnumerator NextPiece() {
        // On the first call there is no piece yet, so nothing is captured. After the last piece is
        // destroyed this check fails, and later presses only advance currentIndex.
        if (currentPiece) {
            MakeSnapShot(currentPiece.name);
            yield return CoroutineUtil.WaitForSeconds(0.5f);
            Destroy(currentPiece.gameObject);
        }
        if (Pieces.Length > currentIndex && Pieces[currentIndex] != null) {
            currentPiece = Instantiate(Pieces[currentIndex]);
        }
        currentIndex += 1;
    }

    private void MakeSnapShot(string name) {
        string path = Path.Combine(Application.persistentDataPath, string.Format("{0}.png", name));
        ScreenCapture.CaptureScreenshot(path, 1);
        Debug.LogFormat("Screenshot saved at \"{0}\"", path);
    }
}
