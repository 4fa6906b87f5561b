/*
 * Holds an identifier and forwards its Sprite property straight to a serialized UI image.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class RideRequirement : MonoBehaviour
{
    [SerializeField] private Image rideImageGraphic;

    public string Identifier;

    public Sprite Sprite
    {
        get { return rideImageGraphic.sprite; }
        set { rideImageGraphic.sprite = value; }
    }
}
