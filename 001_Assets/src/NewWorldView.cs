/*
 * On each enable, checks whether the level named by the "world3_unlocked_after_level" setting is
 * unlocked. If it is, shows the world label and restores the camera's original upper bounds; if
 * not, shows the coming-up label and limits the camera to rightBounds. Awake captures the original
 * bounds so they can be restored later.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewWorldView : MonoBehaviour {
  private PlayerData PlayerData => GameController.PlayerData;
  private ParsedDataSheet DataSheet => GameController.DataSheet;

  [SerializeField]
  private Text textComingUp;
  [SerializeField]
  private Text textWorld;

  [Header("External elements")]
  [SerializeField]
  private WorldCamera worldCamera;

  [SerializeField]
  private Vector3 rightBounds = new Vector3();
  private Vector3 originalBounds = new Vector3();

  private int levelToUnlock = 10;

  void Awake () {
    if (worldCamera != null){
      originalBounds = worldCamera.BoundsUpper;
    }
  }

  void OnEnable () {
    bool isWorldUnlocked = PlayerData.WorldmapUnlocks.GetIsUnlocked(levelToUnlock);
    var cacheValue = DataSheet.Settings.Get("world3_unlocked_after_level");
    // If the setting does not parse, TryParse sets levelToUnlock to 0.
    int.TryParse(cacheValue, out levelToUnlock);
    isWorldUnlocked = PlayerData.WorldmapUnlocks.GetIsUnlocked(levelToUnlock);
    if (isWorldUnlocked) {
      if (textWorld != null){
        textWorld.gameObject.SetActive(true);
      }
      if (textComingUp != null){
        textComingUp.gameObject.SetActive(false);
      }
      if (worldCamera != null){
        worldCamera.BoundsUpper = originalBounds;
      }
    } else {
      if (textWorld != null){
        textWorld.gameObject.SetActive(false);
      }
      if (textComingUp != null){
        textComingUp.gameObject.SetActive(true);
      }
      if (worldCamera != null){
        // Keeps the camera from scrolling past the locked world.
        worldCamera.BoundsUpper = rightBounds;
      }
    }
  }
}
