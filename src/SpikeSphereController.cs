using System.Collections.Generic;
using UnityEngine;

public class SpikeSphereController : GameplaySetupableBehaviour
{
    #region EditTime
    [Header("Edit-Time - References")]
    public GameObject SpikeSpherePrefab;
    public Transform CylinderRootTransform;

    [Header("Edit-Time - Settings")]
    public List<float> SphereRotationSpeedList = new List<float>() { 45f, 90f };
    public Vector2 SphereYRange = new Vector2(0.15f, 0.85f);
    public float SphereYSpacing = 0.15f;
    public int LevelsPerSpikeSphereData = 15;
    public int StartingSpikeSphereDataIndexAfterLoop = 1;
    public float CylinderFullHeight = 4f;

    [Header("Edit-Time - Data")]
    public List<SpikeSphereData> SpikeSphereDataList = new List<SpikeSphereData>();

    [Header("Set Data")]
    public List<int> CustomSpikeModesList = new List<int>() { 0, 0, 0, 0, 0, 1, 2 };
    public List<IntSet> SetList = new List<IntSet>();
    public int SetElementCount = 10;
    public int TypesPerSet = 4;
    public int SetSeed = 1;
    public int TypeSeed = 1;
    public bool OverrideSkipEmptyData;

    [ContextMenu("Reset Set List")]
    private void ResetSetList()
    {
        // 10 levels, type seed 1
        SetElementCount = 10;
        TypesPerSet = 4;
        SetList = new List<IntSet>()
        {
            new IntSet(){List = new List<int>(){1, 2, 3, 4}},
            new IntSet(){List = new List<int>(){1, 2, 4, 3}},
            new IntSet(){List = new List<int>(){1, 3, 2, 4}},
            new IntSet(){List = new List<int>(){1, 3, 4, 2}},
            new IntSet(){List = new List<int>(){1, 4, 2, 3}},
            new IntSet(){List = new List<int>(){1, 4, 3, 2}},
            new IntSet(){List = new List<int>(){2, 1, 3, 4}},
            new IntSet(){List = new List<int>(){2, 1, 4, 3}},
            new IntSet(){List = new List<int>(){2, 3, 1, 4}},
            new IntSet(){List = new List<int>(){2, 3, 4, 1}},
            new IntSet(){List = new List<int>(){2, 4, 1, 3}},
            new IntSet(){List = new List<int>(){2, 4, 3, 1}},
            new IntSet(){List = new List<int>(){3, 1, 2, 4}},
            new IntSet(){List = new List<int>(){3, 1, 4, 2}},
            new IntSet(){List = new List<int>(){3, 2, 1, 4}},
            new IntSet(){List = new List<int>(){3, 2, 4, 1}},
            new IntSet(){List = new List<int>(){3, 4, 1, 2}},
            new IntSet(){List = new List<int>(){3, 4, 2, 1}},
            new IntSet(){List = new List<int>(){4, 1, 2, 3}},
            new IntSet(){List = new List<int>(){4, 1, 3, 2}},
            new IntSet(){List = new List<int>(){4, 2, 1, 3}},
            new IntSet(){List = new List<int>(){4, 2, 3, 1}},
            new IntSet(){List = new List<int>(){4, 3, 1, 2}},
            new IntSet(){List = new List<int>(){4, 3, 2, 1}},
        };
    }
    #endregion

    #region RunTime
    [Header("Runtime")]
    public List<GameObject> SpikeSphereInstanceList = new List<GameObject>();
    #endregion

    public override void SetSkipEmptyData(bool value)
    {
        OverrideSkipEmptyData = value;
    }

    public SpikeSphereData GetModeForLevelIndex(int levelIndex)
    {
        if (levelIndex < CustomSpikeModesList.Count)
        {
            return SpikeSphereDataList[CustomSpikeModesList[levelIndex]];
        }

        levelIndex -= CustomSpikeModesList.Count;

        int setIndex = levelIndex / SetElementCount;
        int setPosition = levelIndex % SetElementCount;

        var state = Random.state;

        int setLength = SetList.Count;
        Random.InitState(SetSeed + setIndex);
        int setRandomIndex = Random.Range(0, setLength);

        List<int> chosenSet = SetList[setRandomIndex].List;

        int typeIndex = 0;
        for (int i = 0; i < chosenSet.Count; i++)
        {
            int countInType = chosenSet[i];

            if (setPosition < countInType)
            {
                typeIndex = i;
                break;
            }
            else
            {
                setPosition -= countInType;
            }
        }

        int finalIndex = setIndex * TypesPerSet + typeIndex;

        int listLength = SpikeSphereDataList.Count;
        if (OverrideSkipEmptyData)
        {
            listLength--;
        }

        Random.InitState(TypeSeed);
        int finalRandomIndex = 0;
        for (int i = 0; i < finalIndex; i++)
        {
            finalRandomIndex = Random.Range(0, listLength);
        }
        finalRandomIndex = Random.Range(0, listLength);

        Random.state = state;

        if (OverrideSkipEmptyData)
        {
            finalRandomIndex += 1;
        }

        return SpikeSphereDataList[finalRandomIndex];
    }

    #region Debug
    [ContextMenu("TestDataPerIndex")]
    void TestDataPerIndex()
    {
        for (int i = 0; i < 200; i++)
        {
            Debug.Log("level " + i + " -> data index " + SpikeSphereDataList.IndexOf(GetModeForLevelIndex(i)));
        }
    }
    #endregion

    public override void SetupForLevelIndex(int levelIndex)
    {
        var state = Random.state;

        Random.InitState(levelIndex);

        SpikeSphereData modeForLevel = GetModeForLevelIndex(levelIndex);

        List<float> sphereYList = new List<float>();
        for (int i = 0; i < modeForLevel.SphereCount; i++)
        {
            Vector3 spawnPosition = new Vector3(0, 0, 0);

            if (modeForLevel.SphereCount == 1)
            {
                spawnPosition.y = Random.Range(SphereYRange.x, SphereYRange.y);
            }
            else if (modeForLevel.SphereCount == 2)
            {
                if (i == 0)
                {
                    spawnPosition.y = Random.Range(SphereYRange.x, SphereYRange.y);
                }
                else
                {
                    float lastSphereY = sphereYList[i - 1];

                    float lastDiffToMin = Mathf.Abs(lastSphereY - SphereYRange.x);
                    float lastDiffToMax = Mathf.Abs(SphereYRange.y - lastSphereY);

                    if (lastDiffToMin > lastDiffToMax)
                    {
                        spawnPosition.y = Random.Range(SphereYRange.x, lastSphereY - SphereYSpacing);
                    }
                    else
                    {
                        spawnPosition.y = Random.Range(lastSphereY + SphereYSpacing, SphereYRange.y);
                    }
                }
            }
            
            sphereYList.Add(spawnPosition.y);

            float cylinderDownYPosition = CylinderRootTransform.position.y;
            float cylinderUpYPosition = cylinderDownYPosition + CylinderFullHeight * GameplayManager.Instance.CurrentActiveScale;
            spawnPosition.y = Mathf.Lerp(cylinderDownYPosition, cylinderUpYPosition, spawnPosition.y);

            int direction = TapPositionTracker.Instance.CurrentTapHalfDifference >= 0 ? 1 : -1;

            float yRotation = 0;
            if (!modeForLevel.Synced && i == 1)
            {
                yRotation = 180;
            }
            if (direction > 0)
            {
                yRotation += 180;
            }

            Quaternion rotation = Quaternion.Euler(0, yRotation, 0);

            GameObject instance = Instantiate(SpikeSpherePrefab, spawnPosition, rotation, transform);
            SpikeSphereInstanceList.Add(instance);
            ObjectRotatorPhysics rotator = instance.GetComponent<ObjectRotatorPhysics>();
            rotator.RotationSpeed = new Vector3(0, -direction * SphereRotationSpeedList[modeForLevel.RotationSpeedIndex], 0);
        }

        Random.state = state;
    }

    public override void Clear()
    {
        for (int i = 0; i < SpikeSphereInstanceList.Count; i++)
        {
            Destroy(SpikeSphereInstanceList[i]);
        }
        SpikeSphereInstanceList.Clear();
    }
}
