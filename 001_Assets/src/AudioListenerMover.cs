/*
 * Every frame, copies this object's position, rotation or both onto the AudioListener returned by
 * AudioListenerUtil.Get, so the listener follows this object. Nothing happens when no listener is
 * found or when both flags are off.
 */
using UnityEngine;

public class AudioListenerMover : MonoBehaviour
{
    [SerializeField]
    private bool copyPosition = true;

    [SerializeField]
    private bool copyRotation = true;

    private void Update()
    {
        AudioListener listener = AudioListenerUtil.Get();

        if (listener != null)
        {
            if (copyPosition && copyRotation)
            {
                listener.transform.SetPositionAndRotation(transform.position, transform.rotation);
            }
            else
            {
                if (copyPosition)
                {
                    listener.transform.position = transform.position;
                }

                if (copyRotation)
                {
                    listener.transform.rotation = transform.rotation;
                }
            }
        }
    }
}
