/*
 * An Image whose raycasts hit only where the sprite's pixel alpha exceeds 0.5.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageAlphaRaycast : Image {

  public override bool Raycast (Vector2 sp, Camera eventCamera) {
    var rt = transform as RectTransform;
    var localSP = (Vector2)rt.InverseTransformPoint(sp);
    // Maps the local point to 0–1 texture coordinates; a centered pivot maps x 0 to 0.5.
    localSP.x = localSP.x/rt.sizeDelta.x + rt.pivot.x;
    localSP.y = localSP.y/rt.sizeDelta.y + rt.pivot.y;
    return base.Raycast(sp, eventCamera) && sprite.texture.GetPixelBilinear(localSP.x, localSP.y).a > 0.5f;
  }
}
