/*
 * Switches a coin between its normal and doubled look whenever the level manager raises its
 * coin-material event, changing the mesh material and the pickup effect on the Pickup component
 * together. In endless mode Awake and OnEnable return early, so no effect is captured and no
 * subscription is made.
 */
using UnityEngine;

[RequireComponent(typeof(Pickup))]
public class Coin : MonoBehaviour {
    [SerializeField]
    private MeshRenderer meshRenderer;

    [Header("References"), SerializeField]
    private Material coinNormal;

    [SerializeField]
    private Material coinDoubled;

    [SerializeField]
    private GameObject pickupEffectDoubled;

    [SerializeField]
    private Pickup pickupScript;

    private GameObject pickupEffectOld;

    private bool hasAddedEvent = false;
    private bool doubledEffectIsActive = false;

    private void Awake() {
        if (GameController.Instance.IsEndlessMode())
            return;

        if (pickupScript == null)
            pickupScript = GetComponent<Pickup>();

        // Keeps the pickup's original effect so the normal state can be put back after the doubled
        // one.
        pickupEffectOld = pickupScript.PickupEffect;
    }

    private void OnEnable() {
        // The flag stops a second subscription on re-enable and lets OnDisable remove only what
        // was added. Without a level manager nothing is added and the flag stays false.
        if (hasAddedEvent)
            return;

        if (GameController.Instance.IsEndlessMode())
            return;

        if (LevelManager.Exists) {
            LevelManager.Instance.onCoinMaterialsUpdate += OnCoinMaterialRefresh;
            hasAddedEvent = true;
        }
    }

    private void OnDisable() {
        if (!hasAddedEvent)
            return;

        if (LevelManager.Exists) {
            LevelManager.Instance.onCoinMaterialsUpdate -= OnCoinMaterialRefresh;
            hasAddedEvent = false;
        }
    }

    private void OnCoinMaterialRefresh(bool enableDoubledEffect) {
        // Repeated notifications with the same state return here, so the material and effect are
        // assigned only on a real change.
        if (doubledEffectIsActive == enableDoubledEffect)
            return;

        doubledEffectIsActive = enableDoubledEffect;
        meshRenderer.material = !enableDoubledEffect ? coinNormal : coinDoubled;
        pickupScript.PickupEffect = !enableDoubledEffect ? pickupEffectOld : pickupEffectDoubled;
    }
}
