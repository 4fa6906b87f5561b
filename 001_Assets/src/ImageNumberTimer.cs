/*
 * Draws a MM'SS.cc timer from sprite digits. SetToTime splits the time into six digits, gives each
 * NumberImage slot its digit sprite, then lays out the slots left to right by their layout widths.
 * Slots 2 and 5 keep the quote and dot separators set once in Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ImageNumberTimer : MonoBehaviour {
  [Serializable]
  public class SpriteNumber {
    public Sprite sprite;
    public float layoutWidth;
  }

  public SpriteNumber quoteSprite;
  public SpriteNumber dotSprite;
  public SpriteNumber[] spriteNumbers;
  public NumberImage[] timerNumbers;

  private void Awake () {
    timerNumbers[2].SetSpriteNumber(quoteSprite);
    timerNumbers[5].SetSpriteNumber(dotSprite);
  }

  public void SetToTime (float timeInSeconds) {
    if (timeInSeconds < 0) {
      timeInSeconds = 0;
    }
    // Example: 75.25 seconds gives minutes 1, seconds 15 and cents 25, shown as 01'15.25.
    var minutes = (int)(timeInSeconds / 60);
    var seconds = (int)(timeInSeconds % 60);
    var cents = (int)(timeInSeconds*100 % 100);
    if (cents < 0) {
      cents = 0;
    }

    // Only two minute digits are shown, so 125 minutes displays as 25.
    var firstMinute = (minutes / 10) % 10;
    var secondMinute = minutes % 10;
    var firstSecond = seconds / 10;
    var secondSecond = seconds % 10;
    var firstCent = cents / 10;
    var secondCent = cents % 10;

    // spriteNumbers must hold the sprites for 0 to 9 at their own index, and timerNumbers needs at
    // least 8 slots.
    timerNumbers[0].SetSpriteNumber(spriteNumbers[firstMinute]);
    timerNumbers[1].SetSpriteNumber(spriteNumbers[secondMinute]);
    timerNumbers[3].SetSpriteNumber(spriteNumbers[firstSecond]);
    timerNumbers[4].SetSpriteNumber(spriteNumbers[secondSecond]);
    timerNumbers[6].SetSpriteNumber(spriteNumbers[firstCent]);
    timerNumbers[7].SetSpriteNumber(spriteNumbers[secondCent]);

    RecalculateBounds();
  }

  public void RecalculateBounds () {
    Vector3 position = Vector3.zero;
    for (int i = 0; i < timerNumbers.Length; i++) {
      NumberImage image = timerNumbers[i];
      // Each slot sits at the sum of the widths of the slots before it.
      image.rectTransform.anchoredPosition = position;
      position.x += image.GetLayoutWidth();
    }
  }
}
