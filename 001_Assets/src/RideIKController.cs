using UnityEngine;

/// <summary>
/// Inverse kinematics setup of a ride: the pose the character takes on it and how the
/// character's body and limbs follow the ride's spring dynamics.
/// </summary>
public class RideIKController : MonoBehaviour {
    /// <summary>
    /// Ride poses; the name is the character animator's state to play.
    /// </summary>
    public enum RidePose {
        Sit,
        Stand
    }

    /// <summary>
    /// Pose the character takes on this ride.
    /// </summary>
    public RidePose Pose = RidePose.Sit;

    /// <summary>
    /// Scale of the spring dynamics applied to the body: [0] default body, [1] bunny body.
    /// </summary>
    public Vector3[] BodyDynamics = new Vector3[] { Vector3.one, Vector3.one };

    /// <summary>
    /// Scale of the spring dynamics applied to the four IK goals: [0..3] default body, [4..7] bunny body.
    /// </summary>
    public Vector3[] IKDynamics = new Vector3[] {
        Vector3.one, Vector3.one, Vector3.one, Vector3.one,
        Vector3.one, Vector3.one, Vector3.one, Vector3.one
    };
}
