/// <summary>
/// Wins the level on every trigger entry instead of recording a checkpoint.
/// </summary>
public sealed class FinishLine : CheckPoint {
    public override void OnTriggerEnter(UnityEngine.Collider other) {
        LevelManager.Instance.OnWinGame();
    }
}
