/*
 * Assembles a player from a character and a ride. It loads them by identifier or from prefabs,
 * parents the instances under containers, hands them to PhysicalPlayer, links ride IK to the
 * character, picks the camera and turns off collisions between the ride and character layers.
 * InitByIds loads the character first; its callback reuses or replaces the instance and then calls
 * Init with no prefabs just to relink, while the ride callback calls Init with the ride prefab.
 * PlayerReference is a static handle to the most recently awakened or reset player.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Player : MonoBehaviour
{
	public Transform characterContainer;

	public Transform rideContainer;

	public PhysicalPlayer PhysicalPlayer;

	public SpringDynamics SpringDynamics;

	public RideBounce RideBounce;

	public Camera MenuCamera;

	public bool PreviewCameraBehaviour;

	[HideInInspector]
	public Character CharInstance;

	[HideInInspector]
	public Ride RideInstance;

	[HideInInspector]
	public bool IsMenuPlayer;

	/// <summary>
	/// Each Awake overwrites it, and ResetPlayerReference sets it back to this player.
	/// </summary>
	public static Player PlayerReference { get; private set; }

	public bool IsFullyInitialized => CharInstance != null && RideInstance != null;

	public bool IsInvincible => CharInstance != null && CharInstance.IsInvincible;

	private void Awake()
	{
		PlayerReference = this;
	}

	private void Start()
	{
		string name = SceneManager.GetActiveScene().name;
		// Scene name decides menu mode, and IsMenuPlayer stays false until Start has run.
		if (name == "MainMenu" || name == "LaunchScene")
		{
			IsMenuPlayer = true;
		}
	}

	public void ResetPlayerReference()
	{
		PlayerReference = this;
	}

	public void InitByIds(string characterIdentifier, string rideIdentifier)
	{
		StartCoroutine(InternalInitByIds(characterIdentifier, rideIdentifier));
	}

	private System.Collections.IEnumerator InternalInitByIds(string characterIdentifier, string rideIdentifier)
	{
		Singleton<ResourceLoader>.Instance.Load("Player/Characters/" + characterIdentifier, OnCharacterLoaded);
		// Waits one frame between the character and ride load requests.
		yield return null;
		Singleton<ResourceLoader>.Instance.Load("Player/Rides/" + rideIdentifier, OnRideLoaded);
	}

	public void SetShieldEnabled(bool enabled)
	{
		if (CharInstance != null)
		{
			CharInstance.IsInvincible = enabled;
			if (CharInstance.ShieldObject != null)
			{
				CharInstance.ShieldObject.SetActive(enabled);
			}
		}
		if (PhysicalPlayer != null && PhysicalPlayer.ShieldCollider != null)
		{
			PhysicalPlayer.ShieldCollider.gameObject.SetActive(enabled);
		}
	}

	private void OnCharacterLoaded(Object charData)
	{
		// The as cast gives null for a wrong type, and then only the relinking in Init happens.
		InitializeCharacter(charData as CharacterScriptable);
	}

	private void OnRideLoaded(Object prefab)
	{
		Init(null, prefab as GameObject);
	}

	public void InitializeCharacter(CharacterScriptable characterData)
	{
		if (characterData != null)
		{
			// The character is replaced only when the prefab differs. With the same prefab, the
			// existing instance is reused and initialized with the new data.
			if (CharInstance != null && CharInstance.CharData.Prefab != characterData.Prefab)
			{
				Object.Destroy(CharInstance.gameObject);
				CharInstance = null;
			}
			if (CharInstance == null)
			{
				GameObject gameObject = Object.Instantiate(characterData.Prefab, Vector3.zero, Quaternion.identity);
				CharInstance = gameObject.GetComponent<Character>();
			}
			CharInstance.Init(characterData);
			CharInstance.transform.SetParent(characterContainer.transform, worldPositionStays: false);
			PhysicalPlayer.Character = CharInstance;
		}
		Init(null, null);
	}

	public void Init(GameObject characterPrefab, GameObject ridePrefab)
	{
		StartCoroutine(InternalInit(characterPrefab, ridePrefab));
	}

	private System.Collections.IEnumerator InternalInit(GameObject characterPrefab, GameObject ridePrefab)
	{
		if (characterPrefab != null)
		{
			if (CharInstance != null)
			{
				Object.Destroy(CharInstance.gameObject);
			}
			GameObject go = Object.Instantiate(characterPrefab, Vector3.zero, Quaternion.identity);
			CharInstance = go.GetComponent<Character>();
			CharInstance.transform.SetParent(characterContainer.transform, worldPositionStays: false);
			PhysicalPlayer.Character = CharInstance;
		}
		if (ridePrefab != null)
		{
			// Waits a frame before swapping the ride instance.
			yield return null;
			if (RideInstance != null)
			{
				Object.Destroy(RideInstance.gameObject);
			}
			GameObject go2 = Object.Instantiate(ridePrefab, Vector3.zero, Quaternion.identity);
			RideInstance = go2.GetComponent<Ride>();
			RideInstance.transform.SetParent(rideContainer.transform, worldPositionStays: false);
			PhysicalPlayer.Ride = RideInstance;
			if ((bool)RideBounce)
			{
				RideBounce.enabled = RideInstance.IsBouncing;
			}
			// Preview players leave the camera alone. Menu players use MenuCamera; otherwise the
			// ride's following camera is used when both it and the main camera exist.
			if (!PreviewCameraBehaviour)
			{
				if (IsMenuPlayer)
				{
					SingleSceneSingleton<LevelManager>.Instance.MainCamera.SetCamera(MenuCamera, 0f, MainCamera.Blender.FadeCurve.Smooth);
				}
				else if ((bool)SingleSceneSingleton<LevelManager>.Instance.MainCamera && (bool)RideInstance.FollowingCamera)
				{
					SingleSceneSingleton<LevelManager>.Instance.MainCamera.SetCamera(RideInstance.FollowingCamera, 0f, MainCamera.Blender.FadeCurve.Smooth);
				}
			}
		}
		// IK is linked only once both instances exist, whichever load finished last.
		if (CharInstance != null && RideInstance != null)
		{
			CharInstance.RideIK = RideInstance.GetComponent<RideIKController>();
			CharInstance.Player = this;
			CharInstance.InitIK();
		}
		SetCollisionBetweenCharacterAndRide(enabled: false);
	}

	public void SetCollisionBetweenCharacterAndRide(bool enabled)
	{
		// IgnoreLayerCollision affects every object on these two layers, not just this player.
		Physics.IgnoreLayerCollision(UphillRushHash.LAYER_RIDE, UphillRushHash.LAYER_CHARACTER, !enabled);
	}

	/// <summary>
	/// Turns off collisions between the layers, then destroys the ride, the character and this
	/// object.
	/// </summary>
	public void Cleanup()
	{
		SetCollisionBetweenCharacterAndRide(enabled: false);
		if (RideInstance != null && RideInstance.gameObject != null)
		{
			Object.Destroy(RideInstance.gameObject);
		}
		if (CharInstance != null && CharInstance.gameObject != null)
		{
			Object.Destroy(CharInstance.gameObject);
		}
		if (base.gameObject != null)
		{
			Object.Destroy(base.gameObject);
		}
	}
}
