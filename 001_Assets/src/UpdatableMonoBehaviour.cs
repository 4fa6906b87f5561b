using UnityEngine;

/// <summary>
/// A MonoBehaviour whose OnUpdate function is not called by Unity directly.
/// Instead, the OnUpdate function is called by the UpdatableManager.
/// </summary>
public abstract class UpdatableMonoBehaviour : MonoBehaviour
{
    /// <summary>
    /// Called when the MonoBehaviour should be updated.
    /// </summary>
    /// <param name="deltaTime">The time since last frame update.</param>
    public abstract void OnUpdate(float deltaTime);

    protected virtual void Start()
    {
        SingleSceneSingleton<UpdatableManager>.Instance.Add(this);
    }
}
