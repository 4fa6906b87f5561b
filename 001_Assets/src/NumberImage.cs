/*
 * An Image slot for one timer character. SetSpriteNumber sets its sprite and sizes its width to
 * the sprite's pixel width. GetLayoutWidth returns the spacing that entry declares, falling back
 * to the rect width before any sprite is set.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using FENRIREX;

public class NumberImage : Image {
  private ImageNumberTimer.SpriteNumber cachedSpriteNumber;

  public void SetSpriteNumber (ImageNumberTimer.SpriteNumber spriteNumber) {
    sprite = spriteNumber.sprite;
    // Adjust width of rect transform to match sprite width, but keep height.
    rectTransform.sizeDelta = new Vector2(spriteNumber.sprite.rect.width, rectTransform.sizeDelta.y);
    cachedSpriteNumber = spriteNumber;
  }

  public float GetLayoutWidth () {
    if (cachedSpriteNumber == null) {
      return rectTransform.sizeDelta.x;
    }
    return cachedSpriteNumber.layoutWidth;
  }
}
