using UnityEngine;

/// <summary>
/// The ride a character sits on: its stats, its effects and the camera that follows it.
/// </summary>
public class Ride : MonoBehaviour {
    /// <summary>
    /// Particle and trail effects of this ride.
    /// </summary>
    public RideEffectsManager EffectsManager;

    /// <summary>
    /// The camera that follows the player riding this ride.
    /// </summary>
    public Camera FollowingCamera;

    /// <summary>
    /// Determines if the ride bounces on its springs while driving.
    /// </summary>
    public bool IsBouncing;

    /// <summary>
    /// Speed stat of the ride.
    /// </summary>
    [Header("Stats"), Range(1, 20)]
    public int Speed = 1;

    /// <summary>
    /// Acceleration stat of the ride.
    /// </summary>
    [Range(1, 20)]
    public int Acceleration = 1;

    /// <summary>
    /// Strength stat of the ride (breaks destructibles up to this strength).
    /// </summary>
    [Range(1, 20)]
    public int Strength = 1;

    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
    private PlayerData PlayerData { get { return GameController.PlayerData; } }

    /// <summary>
    /// Unity's Awake method.
    /// </summary>
    private void Awake () {
        UpdateStats();
    }

    /// <summary>
    /// Updates stats from player data.
    /// </summary>
    private void UpdateStats () {
        if (PlayerData == null || DataSheet == null)
            return;

        string rideId = PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
        DataRide defaultStats = DataSheet.Rides.GetRideById(rideId);
        PlayerRideUnlock rideUnlock = PlayerData.RideUnlocks.GetRideById(rideId);

        if (defaultStats == null)
            return;

        int accelerationLevel = defaultStats.startingStatOne;
        int speedLevel = defaultStats.startingStatTwo;
        int strengthLevel = defaultStats.startingStatThree;

        if (rideUnlock != null) {
            accelerationLevel += (int)rideUnlock.statOneUpgradeCounter;
            speedLevel += (int)rideUnlock.statTwoUpgradeCounter;
            strengthLevel += (int)rideUnlock.statThreeUpgradeCounter;
        }

        DataStatUpgrade accelerationUpgrade = DataSheet.StatUpgrades.GetStatUpgradeForLevel(accelerationLevel);
        DataStatUpgrade speedUpgrade = DataSheet.StatUpgrades.GetStatUpgradeForLevel(speedLevel);
        DataStatUpgrade strengthUpgrade = DataSheet.StatUpgrades.GetStatUpgradeForLevel(strengthLevel);

        if (accelerationUpgrade == null || speedUpgrade == null || strengthUpgrade == null)
            return;

        DataStatUpgrade.StatEffect accelerationEffect = accelerationUpgrade.GetStatEffect(false, 1);
        DataStatUpgrade.StatEffect speedEffect = speedUpgrade.GetStatEffect(false, 2);
        DataStatUpgrade.StatEffect strengthEffect = strengthUpgrade.GetStatEffect(false, 3);

        if (accelerationEffect == null || speedEffect == null || strengthEffect == null)
            return;

        Acceleration = Mathf.RoundToInt(accelerationEffect.value1);
        Speed = Mathf.RoundToInt(speedEffect.value1);
        Strength = Mathf.RoundToInt(strengthEffect.value1);
    }
}
