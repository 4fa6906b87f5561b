/*
 * An obstacle that a player's sphere collider smashes when the ride's strength is at least this
 * obstacle's Strength; otherwise the trigger turns solid and may start a UI flow. A smash disables
 * the collider and gives the object a velocity that OnUpdate integrates under gravity. It also
 * launches child SimpleMotion pieces away from the impact, blends a blend shape to full, plays
 * audio and deactivates the object after CleanupDelay. Awake records start transforms and child
 * spin so ResetComponent can restore everything and re-arm the trigger.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using System;

[RequireComponent( typeof( Collider ) )]
public class Destructible : ResettableComponent {
    public ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    public string Identifier;

    public bool TriggerUIIfNotEnoughStrength = false;

    [Header( "Destructible" )]
    public ObscuredInt Strength = 8;

    [HideInInspector]
    public float SlowDown = 0.2f;

    public enum OrbitAxis { X, Y, Z }

    public float InheritVelocity;
    public float Jump;
    public float Spin;

    public float RandomImpulse;
    public float RandomJump;
    public float RandomSpin;

    public float CleanupDelay = 5f;

    [Header( "Animation" )]
    public float Multiplier = 1f;

    public float FalloffExponent = 2f;
    public float Impulse = 1f;

    public float BlendshapeDuration = 0.2f;

    [Header( "Init Simple Motion" )]
    public OrbitAxis Axis = OrbitAxis.Y;
    public Vector2 OrbitRange = Vector2.zero;

    /// <summary>
    /// Start positions and rotations are stored by index, in step with this list, so ResetComponent
    /// can restore each child.
    /// </summary>
    [SerializeField] private List<SimpleMotion> children = new List<SimpleMotion>();
    private List<Vector3> childStartPositions = new List<Vector3>();
    private List<Quaternion> childStartRotations = new List<Quaternion>();

    [Header("Effects")]
    [SerializeField] private string destructibleAudioIdentifier;

    public ParticleSystem ParticleEffect;
    public SkinnedMeshRenderer BlendedMeshRenderer;

    [SerializeField] private Collider ownCollider;

    private Vector3 velocity;
    private bool isDestroyed;

    private Vector3 startPosition;
    private Quaternion startRotation;

    private void Awake () {
        if (ownCollider == null) {
            ownCollider = GetComponent<Collider>();
        }

        // The obstacle starts as a trigger so first contact arrives in OnTriggerEnter; a failed
        // strength check later makes it solid.
        ownCollider.isTrigger = true;

        startPosition = transform.localPosition;
        startRotation = transform.localRotation;

        // One random speed between OrbitRange.x and OrbitRange.y is picked about the chosen axis,
        // and every child gets that same angular velocity.
        Vector3 orbitAxis;

        switch (Axis) {
            case OrbitAxis.X:
                orbitAxis = new Vector3(UnityEngine.Random.Range(OrbitRange.x, OrbitRange.y), 0, 0);
                break;

            case OrbitAxis.Y:
                orbitAxis = new Vector3(0, UnityEngine.Random.Range(OrbitRange.x, OrbitRange.y), 0);
                break;

            default:
                orbitAxis = new Vector3(0, 0, UnityEngine.Random.Range(OrbitRange.x, OrbitRange.y));
                break;
        }

        for (int i = 0; i < children.Count; i++) {
            childStartPositions.Add(children[i].transform.localPosition);
            childStartRotations.Add(children[i].transform.localRotation);
            children[i].AngularVelocity = orbitAxis;
        }
    }

    protected override void Start() {
        base.Start();

        if (DataSheet == null)
            return;

        // The data sheet value replaces the serialized Strength; with no sheet the inspector value
        // is kept.
        Strength = DataSheet.Destructables.GetStrengthById(Identifier);
    }

    public override void OnUpdate( float deltaTime ) {
        if (isDestroyed) {
            if (transform == null)
                return;

            // Euler step in world space: gravity changes velocity, then velocity moves the
            // position. With gravity (0, -9.81, 0) and deltaTime 0.02, vertical speed drops by
            // about 0.196 each step.
            velocity += Physics.gravity * deltaTime;
            transform.position += velocity * deltaTime;
        }
    }

    private void OnTriggerEnter( Collider other ) {
        // Return if collider is null
        if( other == null ) 
            return;

        // Do nothing if collider is on ignored layer
        if( other.CompareTag( UphillRushHash.TAG_IGNORE_FORCES ) || (other as SphereCollider) == null )
            return;

        // Make particles visible
        if( ParticleEffect != null )
            ParticleEffect.Play( false );

        // Get physical player
        PhysicalPlayer physicalPlayer = other.GetComponent<PhysicalPlayer>();

        // Return if physical player is null (it should never happen, though)
        if( physicalPlayer == null )
            return;

        // A weaker ride bounces off. The collider becomes solid, so later contacts arrive in
        // OnCollisionEnter, and the object is not destroyed. A null ride skips this check and goes
        // on to destruction.
        if( ( physicalPlayer.Ride != null ) && physicalPlayer.Ride.Strength < Strength ) {
            if( this.TriggerUIIfNotEnoughStrength == true ) {
                int state = 1;

                if( LevelManager.Instance != null )
                    LevelManager.Instance.StartBetterUIFlow( state );
            }

            ownCollider.isTrigger = false;
            return;
        }

        if (LevelManager.Instance != null)
            LevelManager.Instance.OnObstacleDestroyed(Identifier);

        Rigidbody otherBody = other.attachedRigidbody;
        // Disabling the collider keeps the falling object from triggering again.
        ownCollider.enabled = false;

        if( otherBody != null ) {
            // Without a rigidbody, velocity keeps its previous value (zero after a reset) and only
            // Jump is added.
            velocity = otherBody.velocity * InheritVelocity + UnityEngine.Random.insideUnitSphere * RandomJump;
        }

        velocity.y += Jump;

        isDestroyed = true;

        if( otherBody != null ) {
            // Children are animated only when the player has a rigidbody, using its velocity
            // scaled by Multiplier as the impact force.
            AnimateChildren( other.transform.position, Multiplier * otherBody.velocity );
        }

        if( BlendedMeshRenderer ) {
            StartCoroutine( BlendshapeOverTime( BlendshapeDuration ) );
        }

        if( string.IsNullOrEmpty( destructibleAudioIdentifier ) == false ) {
            AudioController.Play( destructibleAudioIdentifier );
        }

        StartCoroutine( this.DeactivateDelayed() );
    }

    private void OnCollisionEnter( Collision collisionData ) {
        PhysicalPlayer physicalPlayer = collisionData.collider.GetComponent<PhysicalPlayer>();

        // Once solid, every collision from a weaker ride can start the UI flow again; particles
        // play on every collision.
        if( physicalPlayer != null && physicalPlayer.Ride.Strength < Strength && this.TriggerUIIfNotEnoughStrength ) {
            int state = 1;
            LevelManager.Instance.StartBetterUIFlow( state );
        }

        // Make particles visible
        if( this.ParticleEffect ) {
            this.ParticleEffect.Play( false );
        }
    }

    private IEnumerator DeactivateDelayed() {
        yield return CoroutineUtil.WaitForSeconds( this.CleanupDelay );

        // If destructible obstacle is still destroyed, deactivate object to make sure that it not affects other objects in the game
        if( this.isDestroyed ) {
            this.gameObject.SetActive( false );
        }
    }

    private void AnimateChildren( Vector3 impactPos, Vector3 force ) {
        for( int i = 0; i < children.Count; i++ ) {
            var child = children[ i ];

            Transform childTransform = child.transform;

            child.enabled = true;

            Vector3 childDistance = childTransform.position - impactPos;
            float distance = childDistance.magnitude;

            childDistance.Normalize();

            // Falloff is 1 / (distance^FalloffExponent + 0.1). With exponent 2, a child 1 unit
            // away gets about 0.91 and one 3 units away about 0.11. The 0.1 caps the factor at 10
            // at zero distance.
            float forceIntensity = 1.0f / ( Mathf.Pow ( distance, this.FalloffExponent ) + 0.1f );

            Vector3 velocity = child.velocity;
            velocity += childDistance * ( this.Impulse * force.magnitude );
            velocity += UnityEngine.Random.insideUnitSphere * this.RandomImpulse;
            // The child's current velocity, an outward push proportional to impact speed and
            // random noise are summed, and the whole sum is then scaled by the falloff.
            velocity *= forceIntensity;

            Matrix4x4 worldToLocal = childTransform.worldToLocalMatrix;
            // The world-space result is converted into the child's local frame before it is
            // assigned.
            velocity = worldToLocal.MultiplyVector( velocity );

            child.velocity = velocity;

            // The spin axis is perpendicular to both the outward direction and the force, so
            // pieces tumble away from the hit.
            Vector3 spin = Vector3.Cross( childDistance, force ) * this.Spin;
            spin += UnityEngine.Random.insideUnitSphere * this.RandomSpin;
            spin *= forceIntensity;

            child.AngularVelocity = childTransform.worldToLocalMatrix.MultiplyVector( spin );
        }
    }

    private IEnumerator BlendshapeOverTime( float duration ) {
        float startTime = Time.time;
        float blendFactor = 0;

        do {
            if( duration > 0 ) {
                // The weight ramps linearly from 0 to 100 over the duration; with 0.2 s, it is 50
                // after 0.1 s. A zero or negative duration jumps straight to 100. The loop yields
                // one frame per step and ends at full weight.
                blendFactor = Mathf.Min( (Time.time - startTime) / duration, 1 );
            } else {
                blendFactor = 1;
            }

            this.BlendedMeshRenderer.SetBlendShapeWeight( 0, blendFactor * 100 );

            yield return 0;
        } while( blendFactor < 1 );
    }

    public override void ResetComponent() {
        // A Piece on the same object supplies its stored data position and rotation; otherwise the
        // local transform recorded in Awake is used.
        Piece destructiblePiece = GetComponent<Piece>();

        if (destructiblePiece) {
            this.transform.localPosition = destructiblePiece.Data.Position;
            this.transform.localRotation = destructiblePiece.Data.Rotation;
        } else {
            this.transform.localPosition = startPosition;
            this.transform.localRotation = startRotation;
        }

        for (int i = 0; i < children.Count; i++) {
            SimpleMotion child = children[i];
            if (child == null) {
                Debug.LogWarning("Destructible's motions are not set up correctly! " + this.name, this);
                continue;
            }

            // Children beyond the recorded start lists are skipped.
            if (child != null && childStartPositions.Count > i && childStartRotations.Count > i)
                child.Reset(childStartPositions[i], childStartRotations[i]);
        }

        if( this.ParticleEffect )
            this.ParticleEffect.Stop( false );

        if( this.BlendedMeshRenderer != null )
            this.BlendedMeshRenderer.SetBlendShapeWeight( 0, 0.0f );

        this.velocity = Vector3.zero;
        // Clearing isDestroyed also means a still-pending DeactivateDelayed will not hide the
        // object after this reset.
        this.isDestroyed = false;

        if (this.ownCollider) {
            this.ownCollider.enabled = true;
            // The collider goes back to an enabled trigger, undoing both the smash and the solid
            // bounce state.
            this.ownCollider.isTrigger = true;
        }

        gameObject.SetActive( true );
    }
}
