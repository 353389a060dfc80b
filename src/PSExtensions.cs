using UnityEngine;

public static class PSExtensions
{
    public static void SetColor (this ParticleSystem ps, Color c)
    {
        ParticleSystem.MainModule mm = ps.main;
        mm.startColor = c; //There's an implicit operator that converts this to a ParticleSystem.MinMaxGradient
    }

    public static Color GetColor(this ParticleSystem ps)
    {
        return ps.main.startColor.color;
    }
}
