/*
 * Logs an error to the Unity console from each of two cheat-detection callbacks.
 */
using UnityEngine;

public class HackDetector : MonoBehaviour
{
	public void ObscuredCheatingDetected()
	{
		Debug.LogError("CHEATER: ObscuredCheatingDetected");
	}

	public void SpeedHackDetected()
	{
		Debug.LogError("CHEATER: SpeedHackDetected");
	}
}
