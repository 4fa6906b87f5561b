using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// An updatable monobehaviour component that can be reset to its initial state.
/// </summary>
public abstract class ResettableComponent : UpdatableMonoBehaviour {
    /// <summary>
    /// Resets this components.
    /// </summary>
    public abstract void ResetComponent();

    public override void OnUpdate(float deltaTime) {

    }
}
