using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CurveGenerationParameters 
{
    public float FlatTangentChance;
    public int MinMiddlePointCount = 1;
    public int MaxMiddlePointCount = 1;
    public Vector2 TimeRange = new Vector2(0.75f, 0.75f);
    public Vector2 MinimumValueRange = new Vector2(0.2f, 0.4f);
    public Vector2 MaximumValueRange = new Vector2(0.8f, 0.9f);

    public AnimationCurve GenerateCurve()
    {
        return GenerateCurve(MinMiddlePointCount, MaxMiddlePointCount);
    }

    public AnimationCurve GenerateCurve(int min, int max)
    {
        //Get random middle points to work with
        int middlePoints = UnityEngine.Random.Range(min, max+1);
        
        int keyCount = middlePoints + 2;
        List<float> keyTimes = new List<float>();
        List<float> valuesForKeys = new List<float>();

        keyTimes.Add(0);
        //Initial key
        valuesForKeys.Add(UnityEngine.Random.value < 0.5 ? this.MinimumValueRange.Rnd() : this.MaximumValueRange.Rnd()); //Get a random value for each random key
            
        //Middle points 
        float baseTimeDelta = 0.5f / (middlePoints + 1);
        float keyDelta = baseTimeDelta * 2f;
        for (int k = 0; k < middlePoints; k++)
        {
            float timeKey =  (k + 1) * keyDelta;
            timeKey += (UnityEngine.Random.value < 0.5f ? -1 : 1) * this.TimeRange.Rnd() * baseTimeDelta;
            keyTimes.Add(timeKey);
            valuesForKeys.Add(UnityEngine.Random.value < 0.5 ? this.MinimumValueRange.Rnd() : this.MaximumValueRange.Rnd()); //Get a random value for each key
        }

        //Final key
        keyTimes.Add(1);
        valuesForKeys.Add(UnityEngine.Random.value < 0.5 ? this.MinimumValueRange.Rnd() : this.MaximumValueRange.Rnd()); //Get a random value for each random key

        //Keys must be added in correct order, or they will be replaced in-place
        keyTimes.Sort();

        //Create the final curve
        var curve = new AnimationCurve();
        for (int k = 0; k < keyCount; k++)
        {
            curve.AddKey(keyTimes[k], valuesForKeys[k]);
        }

        return curve;
    }
}
