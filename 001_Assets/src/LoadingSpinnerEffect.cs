/*
 * Starts the first spinner circle at once and the second after half a second of unscaled time;
 * Update counts this down while Start polls it every frame.
 */
using System.Collections;
using UnityEngine;
using FENRIREX;

public class LoadingSpinnerEffect : MonoBehaviour {

  [SerializeField]
  private TSEffectsGroup circleOne;
  [SerializeField]
  private TSEffectsGroup circleTwo;

  private float delayForCircleTwo = 0.50f;

  private IEnumerator Start () {
    circleOne.Play();
    while (delayForCircleTwo > 0f) {
      yield return null;
    }
    circleTwo.Play();
  }

  private void Update () {
    if (delayForCircleTwo > 0f) {
      delayForCircleTwo -= Time.unscaledDeltaTime;
    }
  }
}
