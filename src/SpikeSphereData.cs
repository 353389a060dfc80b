/*
 * Serializable data: per-entry sphere settings, and a list of ints wrapped so Unity can serialize
 * it inside other lists.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
[System.Serializable]
public class SpikeSphereData
{
    [Header("See SphereRotationSpeedList on SpikeSphereController")]
    public int RotationSpeedIndex;

    public int SphereCount = 1;

    public bool Synced = true;
}
[System.Serializable]
public class IntSet
{
    public List<int> List = new List<int>();
}
