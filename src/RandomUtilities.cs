/*
 * Returns a random float between a Vector2's x and y.
 */
using UnityEngine;

public static class RandomUtilities
{
    public static float Rnd(this Vector2 v)
    {
        return UnityEngine.Random.Range(v.x, v.y);
    }
}
