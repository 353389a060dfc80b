/*
 * Picks, per level, which gameplay setup behaviour of the player's cohort sets up and clears the
 * obstacles, and runs each cohort's custom start hooks. Start subscribes to the gameplay manager's
 * obstacle setup and clear events and, once the cohort manager has a cohort index, runs
 * SetupStartingCohortData. Setup either uses the override behaviour or draws an ordering from
 * SetList with a seed derived from the level index, then stores the chosen position in
 * LastSetupableIndexSetup. OnObstacleClear later clears the behaviour at that position. Cohort
 * data is always looked up through FinalCohortIndex.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SetupableDataPerCohort
{
    public string Name = "Empty";
    /// <summary>
    /// Candidates for levels; OnObstacleSetup maps a 1-based position from a SetList ordering onto
    /// this list by subtracting one.
    /// </summary>
    public List<GameplaySetupableBehaviour> SetupableBehaviourList = new List<GameplaySetupableBehaviour>();
    /// <summary>
    /// Each entry's SetupOnStart runs in SetupStartingCohortData after a cohort index is available.
    /// </summary>
    public List<CustomABTestingBehaviourBase> CustomAbTestingBehaviourList = new List<CustomABTestingBehaviourBase>();
}

public class ABTestingManager : MonoBehaviour
{
    [Header("Override")]
    public bool UseOverrideGameplaySetupableBehaviour = false;

    public GameplaySetupableBehaviour OverrideGameplaySetupableBehaviour;

    [Header("Runtime")]
    public int LastSetupableIndexSetup;
    /// <summary>
    /// Orderings of the values 1 to 4, filled by ResetSetList when found empty at first use.
    /// </summary>
    public List<IntSet> SetList = new List<IntSet>();

    [Header("Gameplay Setupable - Mode List per cohort")]
    public List<SetupableDataPerCohort> SetupableDataPerCohortList = new List<SetupableDataPerCohort>();

    [ContextMenu("Reset Set List")]
    void ResetSetList()
    {
        // All 24 orderings of 1 to 4; each lists every value once, so walking one ordering visits
        // each of up to four behaviours exactly once.
        SetList = new List<IntSet>()
        {
            new IntSet(){List = new List<int>(){1,2,3,4}},
            new IntSet(){List = new List<int>(){1,2,4,3}},
            new IntSet(){List = new List<int>(){1,3,2,4}},
            new IntSet(){List = new List<int>(){1,3,4,2}},
            new IntSet(){List = new List<int>(){1,4,2,3}},
            new IntSet(){List = new List<int>(){1,4,3,2}},
            new IntSet(){List = new List<int>(){2,1,3,4}},
            new IntSet(){List = new List<int>(){2,1,4,3}},
            new IntSet(){List = new List<int>(){2,3,1,4}},
            new IntSet(){List = new List<int>(){2,3,4,1}},
            new IntSet(){List = new List<int>(){2,4,1,3}},
            new IntSet(){List = new List<int>(){2,4,3,1}},
            new IntSet(){List = new List<int>(){3,1,2,4}},
            new IntSet(){List = new List<int>(){3,1,4,2}},
            new IntSet(){List = new List<int>(){3,2,1,4}},
            new IntSet(){List = new List<int>(){3,2,4,1}},
            new IntSet(){List = new List<int>(){3,4,1,2}},
            new IntSet(){List = new List<int>(){3,4,2,1}},
            new IntSet(){List = new List<int>(){4,1,2,3}},
            new IntSet(){List = new List<int>(){4,1,3,2}},
            new IntSet(){List = new List<int>(){4,2,1,3}},
            new IntSet(){List = new List<int>(){4,2,3,1}},
            new IntSet(){List = new List<int>(){4,3,1,2}},
            new IntSet(){List = new List<int>(){4,3,2,1}}
        };
    }

    private void Start()
    {
        GameplayManager.Instance.OnObstacleSetup.AddListener(OnObstacleSetup);
        GameplayManager.Instance.OnObstacleClear.AddListener(OnObstacleClear);

        // -1 means no cohort yet, so setup waits for the cohort manager's event instead of running
        // now.
        if (ZalbeViaCohortManager.Instance.CohortIndex != -1)
        {
            SetupStartingCohortData();
        }
        else
        {
            ZalbeViaCohortManager.Instance.OnCohortIndexSet.AddListener(OnCohortIndexSet);
        }
    }

    void OnCohortIndexSet()
    {
        SetupStartingCohortData();
    }

    private SetupableDataPerCohort GetDataForIndex(int index)
    {
        if (index < 0 || index >= SetupableDataPerCohortList.Count)
        {
            Debug.LogError("Invalid data index " + index + " count " + SetupableDataPerCohortList.Count);
            // An out-of-range index falls back to the first cohort's data after logging.
            return SetupableDataPerCohortList[0];
        }

        return SetupableDataPerCohortList[index];
    }

    private SetupableDataPerCohort GetCurrentCohortData()
    {
        return GetDataForIndex(ZalbeViaCohortManager.Instance.FinalCohortIndex);
    }

    private void SetupStartingCohortData()
    {
        Debug.LogWarning("EXO - Setup Starting Cohort Data");

        var data = GetCurrentCohortData();

        for (int i = 0; i < data.CustomAbTestingBehaviourList.Count; i++)
        {
            data.CustomAbTestingBehaviourList[i].SetupOnStart();
        }
    }

    [ContextMenu("Test Set Indexing")]
    void TestSetIndexing()
    {
        for (int i = 0; i < 100; i++)
        {
            // Prints the 1-based values OnObstacleSetup would pick for levels 0 to 99 with four
            // behaviours, before its subtraction of one.
            var newIndex = 0;
            var count = 4;
            if (count > 0)
            {
                var oldState = UnityEngine.Random.state;
                // Levels 0-3 share seed 0, levels 4-7 seed 1 and so on, so each run of four
                // consecutive levels draws the same ordering and walks through it.
                Random.InitState(i / count);
                if (SetList.Count == 0)
                {
                    ResetSetList();
                }
                var newSetIndex = Random.Range(0, SetList.Count);
                newIndex = SetList[newSetIndex].List[i % count];
                // Restoring the saved state keeps this seeding from changing random values drawn
                // elsewhere.
                Random.state = oldState;
            }

            Debug.Log("[" + i + "] => " + newIndex);
        }
    }

    private void OnObstacleSetup(int currentLevelIndex)
    {
        GameplaySetupableBehaviour behaviour;
        if (UseOverrideGameplaySetupableBehaviour)
        {
            behaviour = OverrideGameplaySetupableBehaviour;
        }
        else
        {
            var data = GetCurrentCohortData();

            // Stays 0 when the cohort has zero or one behaviour.
            int index = 0;

            //cohort 0 it happens there is no setupable behaviour (prefab wise), still setting up things
            if (data.SetupableBehaviourList.Count > 1)
            {
                var oldState = Random.state;
                // Example with three behaviours at level 7: seed 7 / 3 = 2, shared by levels 6, 7
                // and 8, so those three levels walk one ordering and use each behaviour once.
                Random.InitState(currentLevelIndex / data.SetupableBehaviourList.Count);
                if (SetList.Count == 0)
                {
                    ResetSetList();
                }
                var newSetIndex = Random.Range(0, SetList.Count);
                // The set orders four behaviours: with fewer, those past the count are left out;
                // with more, the extra ones follow in order.
                var order = SetList[newSetIndex].List.FindAll(v => v <= data.SetupableBehaviourList.Count);
                // Example: with five behaviours and ordering 3,1,4,2 the loop appends 5, giving
                // 3,1,4,2,5; with three behaviours and ordering 2,4,1,3 the filter leaves 2,1,3
                // and nothing is appended.
                for (int i = order.Count + 1; i <= data.SetupableBehaviourList.Count; i++)
                {
                    order.Add(i);
                }
                // Continuing the three-behaviour example, level 7 takes order[7 % 3] = order[1] =
                // 1, which becomes index 0 after the decrement.
                index = order[currentLevelIndex % data.SetupableBehaviourList.Count];
                index--;
                Random.state = oldState;
            }

            // With no behaviours the result is null and the error below is logged.
            behaviour = data.SetupableBehaviourList.Count > 0 ? data.SetupableBehaviourList[index] : null;
            if (data.SetupableBehaviourList.Count > 1)
            {
                // SetSkipEmptyData is true only when the behaviour is one of several choices, and
                // false for a sole behaviour.
                behaviour.SetSkipEmptyData(true);
            }
            else if (behaviour != null)
            {
                behaviour.SetSkipEmptyData(false);
            }
            
            // Recorded as 0 even when no behaviour exists, so the next clear takes the
            // out-of-range branch.
            LastSetupableIndexSetup = index;
        }

        if (behaviour == null)
        {
            Debug.LogError("Behaviour is null", this);
        }
        else
        {
            behaviour.SetupForLevelIndex(currentLevelIndex);
        }
    }

    private void OnObstacleClear()
    {
        GameplaySetupableBehaviour behaviour;
        if (UseOverrideGameplaySetupableBehaviour)
        {
            behaviour = OverrideGameplaySetupableBehaviour;
        }
        else
        {
            var data = GetCurrentCohortData();
            
            // Clears the behaviour set up last, provided that position is valid for the current
            // cohort's list.
            if (LastSetupableIndexSetup >= 0 && LastSetupableIndexSetup < data.SetupableBehaviourList.Count)
            {
                behaviour = data.SetupableBehaviourList[LastSetupableIndexSetup];
            }
            else
            {
                Debug.LogError("Invalid last setupable index " + LastSetupableIndexSetup + " clearing all in data for the cohort");
                // When the position is invalid, every behaviour in the cohort is cleared here, and
                // the first one is cleared once more below.
                for (int i = 0; i < data.SetupableBehaviourList.Count; i++)
                {
                    data.SetupableBehaviourList[i].Clear();
                }
                behaviour = data.SetupableBehaviourList.Count > 0 ? data.SetupableBehaviourList[0] : null;
            }

        }

        if (behaviour == null)
        {
            Debug.LogError("Behaviour is null", this);
        }
        else
        {
            behaviour.Clear();
        }
    }
}
