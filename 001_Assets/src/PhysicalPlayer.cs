/*
 * Drives a rigidbody rider along a track on each physics step. It casts a ray to find a local
 * track frame, then applies righting, balance and drift torques and pushes the body toward a top
 * speed taken from the ride's stats. While airborne it counts flips into stunt boosts, and it adds
 * balloon or parachute lift, starts power-ups and finally pulls position, velocity and rotation
 * back toward the track frame. Submersion is read and then zeroed at the end of every FixedUpdate,
 * while ContactPoints is kept by the collision callbacks. The power-up coroutines set the flags
 * that FixedUpdate reads, and each clears activePowerupRoutine when it ends.
 */
using System;
using System.Collections;
using ExtensionMethods;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class PhysicalPlayer : MonoBehaviour
{
	public bool IsMenuPlayer;

	public bool IsPreviewPlayer;

	public Ride Ride;

	public Character Character;

	public testrecord Recorder;

	public Transform CenterOfMass;

	public Transform CenterOfMassFloating;

	public RideBounce RideBounce;

	/// <summary>
	/// Scaled by the submersion fraction in FixedUpdate, so the righting torque is zero whenever
	/// Submersion is zero.
	/// </summary>
	public float RightingForce = 1f;

	[Header("Stat Ranges")]
	public Vector2 StatRangeSpeed;

	public Vector2 StatRangeAcceleration;

	public Vector2 StatRangeBalance;

	public Vector2 StatRangeAngularDrift;

	public Vector2 StatRangeBoost;

	public Vector2 StatRangeStrength;

	[Header("Power-ups")]
	[SerializeField]
	private float SuperTurbo;

	[SerializeField]
	private float SuperTurboDuration;

	[SerializeField]
	private Animation ParachuteAnimation;

	[SerializeField]
	private float ParachuteDuration;

	[SerializeField]
	private Animation BalloonAnimation;

	[SerializeField]
	private float BalloonDuration;

	public SphereCollider ShieldCollider;

	private PlayerInputController inputController;

	[HideInInspector]
	public Rigidbody rigidbody;

	private Vector3 currentUpVector = Vector3.up;

	private Vector3 previousUpVector = Vector3.up;

	/// <summary>
	/// Assigned in Awake, so the inertia comes from this fixed vector rather than from the collider
	/// shapes.
	/// </summary>
	private Vector3 inertiaTensor = new Vector3(0.0185f, 0.266f, 0.2685f);

	/// <summary>
	/// World matrix of the track under the player. UpdateTrackFrame rebuilds it on every step, and
	/// the drive, drift and Stabilize code read it.
	/// </summary>
	private Matrix4x4 trackFrame;

	private Transform _transform;

	private Ray trackRay;

	private RaycastHit hit;

	/// <summary>
	/// Read from the hit's first texture coordinate y. It sets the speed along the tangent that the
	/// water force pulls the body toward.
	/// </summary>
	private float waterSpeed;

	/// <summary>
	/// Makes sure OnGameOver for leaving the bounds is raised only once.
	/// </summary>
	private bool fallen;

	/// <summary>
	/// Flips banked while airborne. They are turned into one turbo on the next supported step.
	/// </summary>
	private int stuntBoostCounter;

	/// <summary>
	/// Signed degrees of pitch accumulated in the air. It is reset on every supported step and
	/// after each completed flip.
	/// </summary>
	private float airbornRotation;

	private int airbornFullRotations;

	[HideInInspector]
	public int ContactPoints;

	[HideInInspector]
	public float Submersion;

	[HideInInspector]
	public bool IsGrounded;

	[HideInInspector]
	public bool IsOnWaterTrack;

	private bool isSuperTurboEnabled;

	private bool isBalloonEnabled;

	private bool isParachuteEnabled;

	private Collider[] colliders;

	private float maxSubmersion;

	private bool fullySubmersed;

	private Coroutine activePowerupRoutine;

	/// <summary>
	/// global:: reaches the static GameController type, because this class has a private property
	/// with the same name.
	/// </summary>
	public PlayerData PlayerData => global::GameController.PlayerData;

	private GameController GameController => Singleton<GameController>.Instance;

	public PlayerInputController InputController => inputController;

	[HideInInspector]
	public float FurthestDistance { get; private set; }

	private void Awake()
	{
		_transform = base.transform;
		rigidbody = GetComponent<Rigidbody>();
		// Removes the angular speed cap, so the torques applied each step are never clipped.
		rigidbody.maxAngularVelocity = float.PositiveInfinity;
		trackFrame = _transform.localToWorldMatrix;
		// Starting center of mass. FixedUpdate later blends it toward CenterOfMassFloating as
		// Submersion rises.
		rigidbody.centerOfMass = CenterOfMass.localPosition;
		rigidbody.inertiaTensor = inertiaTensor;
		colliders = GetComponents<Collider>();
		for (int i = 0; i < colliders.Length; i++)
		{
			maxSubmersion += colliders[i].Volume();
		}
		FurthestDistance = 0f;
	}

	private void Start()
	{
		bool gyro = false;
		if (PlayerData != null)
		{
			gyro = PlayerData.activeControlType == PlayerControlType.Tilt;
		}
		inputController = new PlayerInputController(gyro);
		SingleSceneSingleton<LevelManager>.Instance.PhysicalPlayer = this;
	}

	public void Release()
	{
		rigidbody.isKinematic = false;
	}

	private void Update()
	{
		// FixedUpdate does not run while timeScale is zero, so input is polled here to keep it
		// current during a pause. In all other frames FixedUpdate does the polling.
		if (Time.timeScale == 0f)
		{
			inputController.UpdateInput();
		}
	}

	private void FixedUpdate()
	{
		// Set before the alive check, so the global shader vector keeps following velocity even
		// when the step returns early.
		Shader.SetGlobalVector(UphillRushHash.SHADER_UNIVERSALFLAME, (Vector3.up * 0.5f - rigidbody.velocity * 0.25f));
		if (Character == null || !Character.IsAlive || Ride == null)
		{
			return;
		}
		if (IsMenuPlayer && rigidbody.isKinematic)
		{
			rigidbody.isKinematic = false;
		}
		UpdateTrackFrame();
		inputController.UpdateInput();
		// Submersion 2 gives a fraction of 1 (fully submerged) and Submersion 1 gives 0.5. The
		// value is not clamped.
		float submersionFraction = Submersion * 0.5f;
		// The XOR is true only when the fully-submerged state changes, so bubbles start or stop
		// once per transition.
		if ((submersionFraction == 1f) ^ fullySubmersed)
		{
			fullySubmersed = !fullySubmersed;
			if (fullySubmersed)
			{
				Ride.EffectsManager.EmitDiveBubbles();
			}
			else
			{
				Ride.EffectsManager.StopDiveBubbles();
			}
		}
		rigidbody.centerOfMass = Vector3.Lerp(CenterOfMass.localPosition, CenterOfMassFloating.localPosition, submersionFraction);
		Vector3 torque = Vector3.Cross(rigidbody.transform.up, Vector3.up) * RightingForce * submersionFraction;
		rigidbody.AddTorque(torque, ForceMode.Acceleration);
		// Equals 20 to the power of minus the fraction: 1 when dry and 0.05 when fully submerged,
		// so rotation input weakens in water.
		float rotationInputScale = Mathf.Pow(20f, 0f - submersionFraction);
		// Constant drift torque along the track binormal from the Balance stat. The stat is in
		// degrees and is converted to radians here.
		Vector3 driftTorque = trackFrame.Binormal() * MapStat(Character.Balance, StatRangeAngularDrift) * ((float)Math.PI / 180f);
		Vector3 inputTorque = Vector3.back * inputController.Rotation * rotationInputScale * MapStat(Character.Balance, StatRangeBalance) * ((float)Math.PI / 180f);
		// Preview players get the drift reversed.
		Vector3 rotationTorque = (!IsPreviewPlayer) ? (inputTorque + driftTorque) : (inputTorque + -1f * driftTorque);
		rigidbody.AddTorque(rotationTorque, ForceMode.Acceleration);
		// The body counts as supported when it touches any collider, is grounded on the track or
		// is submerged.
		if (ContactPoints > 0 || IsGrounded || Submersion > 0f)
		{
			float turboFactor = ((!isSuperTurboEnabled) ? 1f : SuperTurbo);
			// Under turbo the drive runs along the full tangent regardless of input.
			Vector3 driveDirection = trackFrame.Tangent() * ((!isSuperTurboEnabled) ? inputController.Movement : 1f);
			float driveSpeed = Vector3.Dot(driveDirection, rigidbody.velocity);
			float trackSpeed = Vector3.Dot(trackFrame.Tangent(), rigidbody.velocity);
			if (this.RideBounce != null)
			{
				this.RideBounce.speed = trackSpeed;
			}
			float topSpeed = MapStat(Ride.Speed, StatRangeSpeed) * turboFactor;
			if (driveSpeed < topSpeed)
			{
				// Acceleration fades as speed nears the top speed. For example, with topSpeed 20
				// and driveSpeed 18 the factor is 1 - e^-2 ≈ 0.86 of the mapped acceleration; at
				// or above top speed no force is added.
				float acceleration = (1f - Mathf.Exp(0f - (topSpeed - driveSpeed))) * MapStat(Ride.Acceleration, StatRangeAcceleration) * turboFactor;
				rigidbody.AddForce(driveDirection * acceleration, ForceMode.Acceleration);
			}
			// Pulls velocity toward the water current: the tangent times waterSpeed minus half the
			// velocity. With waterSpeed 0 this is pure damping, and the menu player applies it as
			// an immediate velocity change.
			Vector3 waterForce = trackFrame.Tangent() * waterSpeed - rigidbody.velocity * 0.5f;
			ForceMode mode = ((!IsMenuPlayer) ? ForceMode.Acceleration : ForceMode.VelocityChange);
			rigidbody.AddForce(waterForce, mode);
			if (stuntBoostCounter > 0 && !isSuperTurboEnabled)
			{
				// For example, a Boost mapping of 1.5 s and two banked flips give a 3 s turbo.
				float duration = MapStat(Character.Boost, StatRangeBoost) * stuntBoostCounter;
				StartCoroutine(PerformSuperTurbo(duration));
				stuntBoostCounter = 0;
			}
			airbornRotation = 0f;
		}
		else if (!IsPreviewPlayer)
		{
			if (this.RideBounce != null)
			{
				this.RideBounce.speed = 0f;
			}
			currentUpVector = _transform.localToWorldMatrix.Normal();
			// The cross product of the previous and current up vectors, projected on the binormal,
			// is the sine of this step's signed pitch change. Asin turns it into radians and
			// 57.29578 turns that into degrees; the sign separates front flips from back flips.
			airbornRotation += Mathf.Asin(Vector3.Dot(Vector3.Cross(currentUpVector, previousUpVector), _transform.localToWorldMatrix.Binormal())) * 57.29578f;
			if (airbornRotation > 360f)
			{
				SingleSceneSingleton<LevelManager>.Instance.OnPlayerDidStunt("stunt_front360");
				airbornRotation = 0f;
				airbornFullRotations++;
				stuntBoostCounter++;
			}
			else if (airbornRotation < -360f)
			{
				SingleSceneSingleton<LevelManager>.Instance.OnPlayerDidStunt("stunt_back360");
				airbornRotation = 0f;
				airbornFullRotations--;
				stuntBoostCounter++;
			}
			if (stuntBoostCounter > 0)
			{
				int maxBoostChain = Character.MaxBoostChain;
				// Keeps banked flips between zero and the character's MaxBoostChain.
				stuntBoostCounter = Mathf.Clamp(stuntBoostCounter, 0, maxBoostChain);
			}
			// Holds when there are three net full rotations in either direction, and the
			// achievement progress call repeats on every airborne step while it holds.
			if (airbornFullRotations >= 3 || airbornFullRotations <= -3)
			{
				AchievementUtil.SetAchievementProgress(UphillRushAchievement.UR_1080, 100.0, false, delegate(bool success)
				{
					if (success)
					{
						Singleton<GameController>.Instance.SavePlayerData();
					}
				});
			}
		}
		// Every step carries the last computed up vector forward, but it is only recomputed while
		// airborne.
		previousUpVector = currentUpVector;
		if (!IsGrounded && (isBalloonEnabled || isParachuteEnabled))
		{
			// Lift acts at a point 2.5 units above the body's origin, so it also produces torque.
			Vector3 liftPoint = _transform.localToWorldMatrix.MultiplyPoint3x4(new Vector3(0f, 2.5f, 0f));
			Vector3 pointVelocity = rigidbody.GetPointVelocity(liftPoint);
			// Negated gravity cancels gravity exactly. The balloon adds 4 upward and the parachute
			// removes 1 so the body sinks slowly; with both on, the result is 3 upward.
			Vector3 liftForce = -Physics.gravity;
			if (isBalloonEnabled)
			{
				liftForce.y += 4f;
			}
			if (isParachuteEnabled)
			{
				liftForce.y -= 1f;
			}
			Vector3 movementForce = new Vector3(5f, 0f, 0f) * inputController.Movement;
			// Damps the lift point's velocity by half, which limits both swinging and falling
			// speed.
			Vector3 dragForce = -0.5f * pointVelocity;
			rigidbody.AddForceAtPosition(liftForce + dragForce + movementForce, liftPoint, ForceMode.Acceleration);
		}
		// Only one power-up can run at a time. The tutorial flag also triggers one and is cleared
		// when used.
		if (activePowerupRoutine == null && (inputController.DidPressPowerup || inputController.menuPowerupUsedTutorial))
		{
			inputController.menuPowerupUsedTutorial = false;
			// An unknown identifier starts nothing and leaves activePowerupRoutine null.
			switch ((string)PlayerData.selectedPowerupIdentifier)
			{
			case "PU_SuperTurbo":
				SingleSceneSingleton<LevelManager>.Instance.OnPowerupUsed(PlayerData.selectedPowerupIdentifier);
				activePowerupRoutine = StartCoroutine(PerformSuperTurbo(SuperTurboDuration));
				break;
			case "PU_Parachute":
				SingleSceneSingleton<LevelManager>.Instance.OnPowerupUsed(PlayerData.selectedPowerupIdentifier);
				activePowerupRoutine = StartCoroutine(PerformParachute());
				break;
			case "PU_HotAirBalloon":
				SingleSceneSingleton<LevelManager>.Instance.OnPowerupUsed(PlayerData.selectedPowerupIdentifier);
				activePowerupRoutine = StartCoroutine(PerformBalloon());
				break;
			}
		}
		if (GameController.IsEndlessMode())
		{
			SingleSceneSingleton<TrackManager>.Instance.EndlessUpdate(_transform.position);
		}
		if (!fallen && !SingleSceneSingleton<TrackManager>.Instance.CheckPlayerInsideBounds(_transform.position))
		{
			fallen = true;
			SingleSceneSingleton<LevelManager>.Instance.OnGameOver(GameOverReason.BelowLevel);
		}
		// Stabilize runs after all forces. Submersion is then zeroed, so it has to be refilled
		// before the next step.
		Stabilize();
		Submersion = 0f;
		// Records the largest world x position reached.
		FurthestDistance = Mathf.Max(FurthestDistance, rigidbody.position.x);
	}

	/// <summary>
	/// Maps a star count linearly from range.x at 1 to range.y at 20. For example, 10 stars gives t
	/// = 9/19 ≈ 0.47. Mathf.Lerp clamps t, so counts below 1 or above 20 saturate at the ends.
	/// </summary>
	public float MapStat(int stars, Vector2 range)
	{
		float t = (stars - 1) / 19f;
		return Mathf.Lerp(range.x, range.y, t);
	}

	/// <summary>
	/// Casts from the center of mass along the body's down plus the last track frame's down.
	/// Obstacle and destructible layers can block the ray, but only a track hit with zero
	/// Submersion yields a real frame; anything else falls back to world axes at the body's
	/// position.
	/// </summary>
	private void UpdateTrackFrame()
	{
		trackRay = new Ray(rigidbody.worldCenterOfMass, -_transform.localToWorldMatrix.Normal() - trackFrame.Normal());
		int mask = (1 << UphillRushHash.LAYER_TRACK) | (1 << UphillRushHash.LAYER_OBSTACLE) | (1 << UphillRushHash.LAYER_DESTRUCTIBLE);
		bool hitSomething = Physics.Raycast(trackRay, out hit, float.PositiveInfinity, mask, QueryTriggerInteraction.Ignore);
		if (Submersion == 0f && hitSomething && hit.collider.gameObject.layer == UphillRushHash.LAYER_TRACK)
		{
			Vector2 textureCoord = hit.textureCoord;
			Vector2 textureCoord2 = hit.textureCoord2;
			trackFrame = hit.Frame();
			waterSpeed = textureCoord.y;
			// Grounded needs the hit's second texture coordinate x above 0.5 and the hit point
			// within 1 unit of the body.
			IsGrounded = textureCoord2.x > 0.5f && Vector3.Distance(hit.point, rigidbody.position) < 1f;
			IsOnWaterTrack = textureCoord2.y > 0.5f;
		}
		else
		{
			trackFrame = Matrix4x4.identity;
			// Puts the body position in the translation column. m33 is set to 1 for the
			// homogeneous row.
			trackFrame.SetColumn(3, rigidbody.position);
			trackFrame.m33 = 1f;
			waterSpeed = 0f;
			IsGrounded = false;
		}
	}

	/// <summary>
	/// Hyperbolic tangent, with results between -1 and 1.
	/// </summary>
	private float Tanh(float x)
	{
		return (Mathf.Exp(2f * x) - 1f) / (Mathf.Exp(2f * x) + 1f);
	}

	/// <summary>
	/// Expresses the body in the track frame, builds a target state with lateral offset and
	/// off-plane spin removed, and blends toward it by t = 1/(|localPosition|² + 2). For example,
	/// at the frame origin t = 0.5, but 3 units away t = 1/11 ≈ 0.09, so the pull weakens with
	/// distance.
	/// </summary>
	private void Stabilize()
	{
		Matrix4x4 toTrackFrame = trackFrame.inverse;
		Quaternion uprightRotation;
		// When grounded, up follows the track normal. In the air it follows the body's own up, so
		// pitch stays free.
		if (IsGrounded)
		{
			uprightRotation = Quaternion.LookRotation(trackFrame.Binormal(), trackFrame.Normal());
		}
		else
		{
			uprightRotation = Quaternion.LookRotation(trackFrame.Binormal(), _transform.localToWorldMatrix.Normal());
		}
		Quaternion toUpright = Quaternion.Inverse(uprightRotation);
		Vector3 localPosition = toTrackFrame.MultiplyPoint3x4(rigidbody.position);
		Vector3 localVelocity = toTrackFrame.MultiplyVector(rigidbody.velocity);
		Vector3 localAngularVelocity = toTrackFrame.MultiplyVector(rigidbody.angularVelocity);
		Quaternion localRotation = toUpright * rigidbody.rotation;
		Vector3 stablePosition = localPosition;
		Vector3 stableVelocity = localVelocity;
		Vector3 stableAngularVelocity = localAngularVelocity;
		Quaternion stableRotation = Quaternion.identity;
		// Lateral position and velocity are zeroed, and only spin about z is kept.
		stablePosition.z = 0f;
		stableVelocity.z = 0f;
		stableAngularVelocity.x = 0f;
		stableAngularVelocity.y = 0f;
		float t = 1f / (localPosition.sqrMagnitude + 2f);
		// Velocity is cleared here and rebuilt at the end from the blended local velocity. For
		// airborne non-menu players the base is a small world z velocity, -0.1 * tanh(z), for
		// example about -0.076 at z = 1.
		rigidbody.velocity = Vector3.zero;
		if (IsGrounded)
		{
			// When grounded, height, vertical speed and pitch rate are also pulled toward zero.
			// The target is blended again below, so y moves by t²: 25% per step at t = 0.5.
			stablePosition.y = Mathf.Lerp(localPosition.y, 0f, t);
			stableVelocity.y = Mathf.Lerp(localVelocity.y, 0f, t);
			stableAngularVelocity.z = Mathf.Lerp(localAngularVelocity.z, 0f, t);
		}
		else if (!IsMenuPlayer && !IsPreviewPlayer)
		{
			Rigidbody rigidbody = this.rigidbody;
			float x = 0f;
			float y = 0f;
			Vector3 position = this.rigidbody.position;
			rigidbody.velocity = new Vector3(x, y, Tanh(position.z) * -0.1f);
		}
		float t2 = t;
		localPosition = Vector3.Lerp(localPosition, stablePosition, t2);
		localVelocity = Vector3.Slerp(localVelocity, stableVelocity, t2);
		localAngularVelocity = Vector3.Slerp(localAngularVelocity, stableAngularVelocity, t2);
		// Rotation is slerped toward identity inside the upright frame, which brings the body
		// toward uprightRotation.
		localRotation = Quaternion.Slerp(localRotation, stableRotation, t2);
		rigidbody.MovePosition(trackFrame.MultiplyPoint3x4(localPosition));
		rigidbody.velocity += trackFrame.MultiplyVector(localVelocity);
		rigidbody.angularVelocity = trackFrame.MultiplyVector(localAngularVelocity);
		rigidbody.MoveRotation(uprightRotation * localRotation);
	}

	private void OnCollisionEnter(Collision collisionInfo)
	{
		OnCollision(collisionInfo);
		float magnitude = collisionInfo.impulse.magnitude;
		if (magnitude > 3f)
		{
			// Impact sound for hard hits. Volume is 1 - e^(-magnitude/2), for example about 0.86
			// at magnitude 4, and approaches 1 as magnitude grows.
			AudioObject audioObject = AudioController.Play("sfx_player_ridehitimpact");
			if ((bool)audioObject)
			{
				audioObject.volume = 1f - Mathf.Exp((0f - magnitude) * 0.5f);
			}
		}
		// Counts active collisions and is paired with the decrement in OnCollisionExit.
		ContactPoints++;
	}

	private void OnCollisionStay(Collision collisionInfo)
	{
		OnCollision(collisionInfo);
	}

	private void OnCollisionExit(Collision collisionInfo)
	{
		ContactPoints--;
	}

	/// <summary>
	/// On a water track with a ride, each contact with the track layer emits a ripple, two wakes
	/// 0.5 units to either side along the binormal when speed is above 2 (wake strength = speed -
	/// 2), and a splash when the impulse is above 1.
	/// </summary>
	private void OnCollision(Collision collisionInfo)
	{
		float wakeSpeed = rigidbody.velocity.magnitude - 2f;
		Vector3 wakeSideOffset = _transform.localToWorldMatrix.Binormal() * 0.5f;
		for (int i = 0; i < collisionInfo.contacts.Length; i++)
		{
			if ((bool)Ride && collisionInfo.contacts[i].otherCollider.gameObject.layer == UphillRushHash.LAYER_TRACK && IsOnWaterTrack)
			{
				Vector3 point = collisionInfo.contacts[i].point;
				Vector3 normal = collisionInfo.contacts[i].normal;
				float magnitude = collisionInfo.impulse.magnitude;
				Ride.EffectsManager.EmitRipple(point + Vector3.up * 0.05f, Quaternion.LookRotation(normal), 0.1f);
				if (wakeSpeed > 0f)
				{
					Ride.EffectsManager.EmitWake(point + wakeSideOffset, normal, wakeSpeed, 0f);
					Ride.EffectsManager.EmitWake(point - wakeSideOffset, normal, wakeSpeed, 0.01f);
				}
				if (magnitude > 1f)
				{
					Ride.EffectsManager.EmitSplash(point, Quaternion.LookRotation(trackFrame.Normal()), magnitude);
				}
			}
		}
	}

	private IEnumerator PerformSuperTurbo(float duration)
	{
		// For example, SuperTurbo 2 makes velocity 1.1 times larger at once.
		rigidbody.velocity *= 1f + SuperTurbo * 0.05f;
		SingleSceneSingleton<LevelManager>.Instance.MainCamera.Shake(new MainCamera.Shaker(10f, 50f, 50f, 20f));
		isSuperTurboEnabled = true;
		Ride.EffectsManager.SetTrail(enabled: true);
		AudioController.Play("sfx_booster_speed");
		yield return CoroutineUtil.WaitForSeconds(duration);
		isSuperTurboEnabled = false;
		Ride.EffectsManager.SetTrail(enabled: false);
		activePowerupRoutine = null;
	}

	/// <summary>
	/// Inflates the parachute right away and keeps the lift flag on for ParachuteDuration.
	/// </summary>
	private IEnumerator PerformParachute()
	{
		ParachuteAnimation.PlayQueued("Inflate", QueueMode.PlayNow);
		isParachuteEnabled = true;
		AudioController.Play("sfx_booster_parachute");
		yield return CoroutineUtil.WaitForSeconds(ParachuteDuration);
		ParachuteAnimation.PlayQueued("Deflate", QueueMode.PlayNow);
		isParachuteEnabled = false;
		activePowerupRoutine = null;
	}

	private IEnumerator PerformBalloon()
	{
		BalloonAnimation.PlayQueued("Inflate", QueueMode.PlayNow);
		isBalloonEnabled = true;
		AudioController.Play("sfx_booster_balloon");
		yield return CoroutineUtil.WaitForSeconds(BalloonDuration);
		BalloonAnimation.PlayQueued("Deflate", QueueMode.PlayNow);
		isBalloonEnabled = false;
		activePowerupRoutine = null;
	}
}
