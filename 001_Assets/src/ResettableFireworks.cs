/*
 * Plays its sound effect each time the object is enabled. A reset only disables it, so enabling it
 * again replays the sound.
 */
using UnityEngine;

public class ResettableFireworks : ResettableComponent
{
    [SerializeField]
    private string SoundEffect;

    private void OnEnable()
    {
        AudioController.Play(this.SoundEffect);
    }

    public override void ResetComponent()
    {
        base.gameObject.SetActive(false);
    }
}
