/*
 * Stores the target pottery shape as ring vertices and can reshape them from a curve. Initialize
 * picks the curve: the tutorial curve, a presampled curve for the level, or one generated from a
 * level-seeded parameter set. ApplyCurve then writes each ring's Z from the curve at that ring's
 * height.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Malee;

/// <summary>
/// Concrete serializable subclass that holds the presampled curves.
/// </summary>
[Serializable]
public class AnimationCurveList : ReorderableArray<AnimationCurve> { }
[CreateAssetMenu(fileName = "PotteryModel", menuName = "Data/PotteryModel")]
public class PotteryModelData : ScriptableObject
{
    [Header("Copy From Other Pottery Model Data")]
    public PotteryModelData OtherPotteryModelData;

    [Header("Curve Mode")]
    public bool UseCurve;

    [Header("Vertices")]
    public Vector3[] RingVertices;
    public AnimationCurve Curve = new AnimationCurve();

    [Header("Curve Generation Parameters")]
    public bool RandomizeCurve = true;
    public List<CurveGenerationParameters> CurveGenerationParametersList = new List<CurveGenerationParameters>();
    public int MinMiddlePointCount = 1;
    public int MaxMiddlePointCount = 5;
    public int LevelsForMiddlePointCountIncrease = 5;

    [Header("Tutorial")] 
    public AnimationCurve TutorialCurve = new AnimationCurve();

    [Header("Presampled curves")]
    public bool UsePresampledCurvesForLevels = true;
    public int PresampledCurveCount = 100;

    [Reorderable] public AnimationCurveList PresampledCurvesList = new AnimationCurveList();

    /// <summary>
    /// Copies the other asset's ring vertices element by element, so the two assets do not share
    /// one array.
    /// </summary>
    public void Copy()
    {
        if (OtherPotteryModelData != null)
        {
            var ringVertices = OtherPotteryModelData.RingVertices;
            int ringVertCount = ringVertices.Length;
            RingVertices = new Vector3[ringVertCount];
            for (int v = 0; v < ringVertCount; v++)
            {
                RingVertices[v] = ringVertices[v];
            }
        }
    }

    [ContextMenu("Generate Presampled Curves")]
    public void GeneratePresampledCurves()
    {
        PresampledCurvesList.Clear();

        //Generate curves on range of min middle points,etc
        //Each curve will have a specific middle point
        var curveGenerationParameters = CurveGenerationParametersList[UnityEngine.Random.Range(0, CurveGenerationParametersList.Count)];
        // One parameter set is chosen for all curves, and the counts ramp evenly: with 1 to 5
        // middle points and 100 curves, integer division gives 1 for curves 0 to 19, 2 for 20 to
        // 39, and so on up to 5 for 80 to 99.
        int possibilities = curveGenerationParameters.MaxMiddlePointCount - curveGenerationParameters.MinMiddlePointCount + 1;
        for (int i = 0; i < PresampledCurveCount; i++)
        {
            var middlePointCount = curveGenerationParameters.MinMiddlePointCount + i * possibilities / PresampledCurveCount;
            Debug.Log($"Min [{i}] = {middlePointCount}");
            PresampledCurvesList.Add(curveGenerationParameters.GenerateCurve(middlePointCount, middlePointCount));
        }
    }

    public void Initialize(bool isNewLevel, int levelIndex, bool isPlayingTutorial)
    {
        if (isPlayingTutorial)
        {
            Curve = TutorialCurve;
            ApplyCurve();
        }
        else if (UseCurve)
        {
            // && binds tighter than ||; when neither side holds, the existing Curve is kept and
            // reapplied.
            if (levelIndex < PresampledCurvesList.Count || RandomizeCurve && isNewLevel)
            {
                GenerateCurve(levelIndex);
            }
            ApplyCurve();
        }
    }

    public void GenerateCurve()
    {
        var curveGenerationParameters = CurveGenerationParametersList[UnityEngine.Random.Range(0, CurveGenerationParametersList.Count)];
        Curve = curveGenerationParameters.GenerateCurve();
    }

    public void GenerateCurve(int levelIndex)
    {
        if (levelIndex < PresampledCurvesList.Count)
        {
            Curve = PresampledCurvesList[levelIndex];
        }
        else
        {

            //Get random curve parameters to work with
            var state = UnityEngine.Random.state;
            // Seeding with the level index gives the same level the same parameters and curve
            // every time; the saved state is restored afterwards, so the global random sequence
            // continues unaffected.
            UnityEngine.Random.InitState(levelIndex);
            var curveGenerationParameters = CurveGenerationParametersList[UnityEngine.Random.Range(0, CurveGenerationParametersList.Count)];
            // Middle points grow by one every LevelsForMiddlePointCountIncrease levels, within the
            // min and max: with 5, level 12 gives ceil(13 / 5) = 3.
            int middlePointCount =
                Mathf.Clamp(Mathf.CeilToInt((float) (levelIndex + 1) / LevelsForMiddlePointCountIncrease),
                    MinMiddlePointCount, MaxMiddlePointCount);
            Curve = curveGenerationParameters.GenerateCurve(middlePointCount, middlePointCount);
            UnityEngine.Random.state = state;
        }
    }

    public void ApplyCurve()
    {
        //Apply Vertices on Curve
        for (int r = 0; r < RingVertices.Length; r++)
        {
            var rVert = RingVertices[r];
            // Heights from 0 to 4 map to curve times 0 to 1, clamped outside that range; a ring at
            // height 2 gets Z = -Curve(0.5).
            RingVertices[r].z = -Curve.Evaluate(Mathf.Clamp01(rVert.y / 4f));
        }
    }

    public void SetRingVertices(Vector3[] rv)
    {
        // Stores the given array itself, not a copy.
        RingVertices = rv;
    }

    public Vector3[] GetRingVertices()
    {
        return RingVertices;
    }

    public float GetSurfaceAreaSize()
    {
        return MeshUtilities.GetTotalDistance(RingVertices);
    }
}
