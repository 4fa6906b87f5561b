/*
 * A collectible trigger that vanishes when the ride or character touches it. It spawns an effect,
 * plays a sound whose pitch climbs through a shared scale on quick successive pickups, and reports
 * the item to LevelManager. Outside the level editor, a diamond stays hidden for a level whose
 * diamond is already collected, both at Awake and on ResetComponent.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class Pickup : ResettableComponent
{
	private const string diamondIdentifier = "pickup_diamond";

	public GameObject PickupEffect;

	[SerializeField]
	private string pickupIdentifier;

	[HeaderAttribute("Audio")]
	[SerializeField]
	private string pickupAudioIdentifier;

	[SerializeField]
	private int pitchOffset;

	[SerializeField]
	private float timeout;

	[SerializeField]
	private List<int> scale = new List<int>();

	/// <summary>
	/// Static, so the timestamp and index of the pitch run are shared by all pickups.
	/// </summary>
	private static float scaleTimeStamp;

	private static int scaleIndex;

	private void Awake()
	{
		if (!SingleSceneSingleton<LevelManager>.Instance.IsLevelEditor && pickupIdentifier == "pickup_diamond")
		{
			bool diamondCollected = GameController.PlayerData.LevelScores.GetDiamondCollectedById((int)GameController.PlayerData.selectedLevelIndex);
			if (diamondCollected)
			{
				base.gameObject.SetActive(false);
			}
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer == UphillRushHash.LAYER_RIDE || other.gameObject.layer == UphillRushHash.LAYER_CHARACTER)
		{
			OnPickup();
		}
	}

	public virtual void OnPickup()
	{
		if ((bool)PickupEffect)
		{
			Object.Instantiate(PickupEffect, base.transform.position, Quaternion.identity);
		}
		if (!string.IsNullOrEmpty(pickupAudioIdentifier))
		{
			AudioObject audioObject = AudioController.Play(pickupAudioIdentifier);
			if ((bool)audioObject && scale.Count > 0)
			{
				// A pickup later than timeout restarts the run at the first entry. Otherwise the
				// index climbs and stops at the last entry.
				if (Time.time - scaleTimeStamp > timeout)
				{
					scaleIndex = 0;
				}
				else if (scaleIndex < scale.Count - 1)
				{
					scaleIndex++;
				}
				scaleTimeStamp = Time.time;
				// Scale entries are in cents, so pitch is 2^(cents/1200). For example, offset 0
				// with entry 700 gives about 1.498 and entry 1200 gives 2.
				audioObject.pitch = Mathf.Pow(2f, (float)(pitchOffset + scale[scaleIndex]) / 1200f);
			}
		}
		SingleSceneSingleton<LevelManager>.Instance.OnItemPickedUp(pickupIdentifier);
		// Collecting a diamond at tutorial state 15 moves the tutorial to step 16.
		if (TutorialManager.TutorialState == 15 && pickupIdentifier == "pickup_diamond")
		{
			Singleton<TutorialManager>.Instance.ShowStep("step_16", 16);
		}
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Only reactivates the object. A collected diamond is left as it is.
	/// </summary>
	public override void ResetComponent()
	{
		bool shouldShow = true;
		if (!SingleSceneSingleton<LevelManager>.Instance.IsLevelEditor && pickupIdentifier == "pickup_diamond")
		{
			bool diamondCollected = GameController.PlayerData.LevelScores.GetDiamondCollectedById((int)GameController.PlayerData.selectedLevelIndex);
			if (diamondCollected)
			{
				shouldShow = false;
			}
		}
		if (shouldShow)
		{
			base.gameObject.SetActive(true);
		}
	}
}
