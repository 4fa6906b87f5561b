/*
 * Keeps a static registry of enabled fixtures and finds the nearest one of a given type to a world
 * point, for snapping within a fixed radius.
 */
using System.Collections.Generic;
using UnityEngine;

public class Fixture : MonoBehaviour
{
    private const float snapDistance = 1.0f;
    public static List<Fixture> Fixtures = new List<Fixture>();


    [SerializeField]
    private FixtureType Type;
    public bool InEditorOnly = false;

    void OnEnable() => Fixtures.Add(this);

    void OnDisable() => Fixtures.Remove(this);

    public static Fixture GetNearestFixture(Vector3 worldPos, FixtureType type)
    {
        Fixture closestTarget = null;
        // Because the best distance starts at the snap radius, only fixtures closer than 1 unit
        // qualify, and null comes back if none do. The strict test keeps the earlier entry on
        // ties.
        float dist = snapDistance;
        for (int i = 0; i < Fixtures.Count; i++)
        {
            if (Fixtures[i].Type != type)
                continue;

            float f = Vector3.Distance(worldPos, Fixtures[i].transform.position);
            if (f < dist)
            {
                closestTarget = Fixtures[i];
                dist = f;
            }
        }

        return closestTarget;
    }
}
