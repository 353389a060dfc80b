/*
 * Serializable data holding an arc count, a synced flag and a rotation speed.
 */
using System;
using UnityEngine;

[Serializable]
public class ArcModeData
{
    public int ArcCount;
    public bool Synced;
    public float RotationSpeed;
}
