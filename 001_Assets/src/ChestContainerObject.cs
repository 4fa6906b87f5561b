/*
 * Shows or hides one chest graphic, swapping between closed and open sprites and showing a
 * sunburst only when open, and switches whether the chest button receives taps.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestContainerObject : MonoBehaviour
{
    [Header("Project Files")]
    public Sprite openSprite;

    public Sprite closedSprite;

    [Header("Local")]
    public GameObject chestContainer;

    public GameObject sunburstContainer;

    public Image chestImage;

    public ButtonColliderUtil buttonChest;

    public void SetState(bool active, bool opened)
    {
        if (chestContainer == null)
            return;

        if (active == false)
        {
            chestContainer.SetActive(false);
        }
        else
        {
            if (chestImage != null)
                chestImage.sprite = (opened == false) ? closedSprite : openSprite;

            if (sunburstContainer != null)
                sunburstContainer.SetActive(opened);

            // Activation is skipped when the chest is already active, so repeat calls only refresh
            // the sprite and sunburst.
            if (chestContainer.activeSelf == false)
                chestContainer.SetActive(true);
        }
    }

    public void SetRaycast(bool enabled)
    {
        buttonChest.raycastTarget = enabled;
    }
}
