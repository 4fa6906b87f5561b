/*
 * Moves and spins the transform by a fixed linear and angular velocity on each OnUpdate call,
 * which comes from outside instead of from Update. The setters cache whether the velocity is zero
 * and the rotation rate in degrees, so later changes must go through the properties or the cached
 * values go stale.
 */
using UnityEngine;

public class SimpleMotion : UpdatableMonoBehaviour
{
    private Vector3 _cachedVelocity;
    private bool _cachedIsVelocityZero;

    [SerializeField]
    private Vector3 Velocity = Vector3.zero;
    [SerializeField]
    private Vector3 angularVelocity;
    private float angularVelocityMagnitudeDeg;

    private Transform _transform;

    public Vector3 velocity 
    {
        get
        {
            return _cachedVelocity;
        }
        set
        {
            _cachedVelocity = value;
            _cachedIsVelocityZero = _cachedVelocity == Vector3.zero;
        }
    }

    public Vector3 AngularVelocity
    {
        get
        {
            return angularVelocity;
        }
        set
        {
            angularVelocity = value;

            // Rotate takes degrees, so a rate of (0, PI, 0) radians per second becomes 180 degrees
            // per second about local y.
            angularVelocityMagnitudeDeg = angularVelocity.magnitude * Mathf.Rad2Deg;
        }
    }

    private void Awake()
    {
        velocity = Velocity;

        _transform = transform;

        // Assigning the field to its own property computes the cached magnitude.
        AngularVelocity = angularVelocity;
    }

    public override void OnUpdate (float deltaTime)
    {
        if(_transform == null) return;

        if(!_cachedIsVelocityZero) _transform.localPosition += _cachedVelocity * deltaTime;
        if (angularVelocityMagnitudeDeg != 0f) _transform.Rotate(AngularVelocity, angularVelocityMagnitudeDeg * deltaTime, Space.Self);
    }

    public void Reset(Vector3 pos, Quaternion rot)
    {
        // Does nothing before Awake has cached the transform.
        if(_transform == null) return;

        velocity = Vector3.zero;
        AngularVelocity = Vector3.zero;

        _transform.localPosition = pos;
        _transform.localRotation = rot;
    }
}
