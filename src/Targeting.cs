/*
 * Finds tagged scene objects: all of them, the first one, or the closest one to a point.
 */
using System;
using UnityEngine;

public static class Targeting
{
    public static GameObject[] GetAllTargets(string tag)
    {
        return GameObject.FindGameObjectsWithTag(tag);
    }

    public static GameObject GetSingleTarget(string tag)
    {
        return GameObject.FindWithTag(tag);
    }

    // closest target within max distance, except one, passing the condition (null for any)
    public static GameObject GetClosestTarget(string tag, Vector3 position, float maxDistance, GameObject except,
        Func<GameObject, bool> condition)
    {
        GameObject closest = null;
        // Starting from maxDistance makes targets farther than maxDistance lose. Because the test
        // is <=, a later target at the same distance replaces an earlier one; with no match, the
        // result is null.
        float closestDistance = maxDistance;
        foreach (GameObject target in GetAllTargets(tag))
        {
            float distance = (target.transform.position - position).magnitude;
            if (target != except && distance <= closestDistance && (condition == null || condition(target)))
            {
                closest = target;
                closestDistance = distance;
            }
        }

        return closest;
    }
}
