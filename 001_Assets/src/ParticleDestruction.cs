using UnityEngine;

/// <summary>
/// Used by the particle effect prefab "Dirt Trail" to destory the gameobject after the particle effect has expired
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class ParticleDestruction : MonoBehaviour
{
    void Start()
    {
        var particles = GetComponent<ParticleSystem>();

#pragma warning disable 618
        Destroy(base.gameObject, particles.main.duration + particles.main.startLifetime.constant);
#pragma warning restore 618
    }
}
