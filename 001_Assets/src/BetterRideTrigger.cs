/*
 * Requires a Collider on its object and receives its trigger-enter messages.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class BetterRideTrigger : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
	}
}
