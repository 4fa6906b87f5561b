using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Per-scene singleton that calls OnUpdate on every registered object each frame with one shared
/// deltaTime. Add and Remove keep the list and motionCount in step.
/// </summary>
public class UpdatableManager : SingleSceneSingleton<UpdatableManager>
{
    private List<UpdatableMonoBehaviour> behaviour = new List<UpdatableMonoBehaviour>();
    private int motionCount = 0;

    protected override void Awake()
    {
        SetInstance(this);
    }

    public void Add(UpdatableMonoBehaviour obj)
    {
        behaviour.Add(obj);
        motionCount ++;
    }

    public void Remove(UpdatableMonoBehaviour obj)
    {
        behaviour.Remove(obj);
        motionCount --;
    }

    private void Update()
    {
        float dt = Time.deltaTime;
        for (int i = 0; i < motionCount; i++)
        {
            UpdatableMonoBehaviour obj = behaviour[i];
            // Skips objects that Unity has destroyed and objects that are inactive or disabled.
            if (obj == null)
            {
                continue;
            }

            if (!obj.isActiveAndEnabled)
            {
                continue;
            }

            obj.OnUpdate(dt);
        }
    }
}
