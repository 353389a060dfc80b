using UnityEngine;
using System.Collections.Generic;

/// <summary>
///     Contains data for "insert/cut" shape.
/// </summary>
[CreateAssetMenu(fileName = "PotteryModelsManager", menuName = "Data/PotteryModelsManager")]
public class PotteryModelsManager : ScriptableObject {

    public static string ResourcePath = "PotteryModelsManager";
    private static PotteryModelsManager _instance;
    public List<PotteryModelData> PotteryModels;

    public static PotteryModelsManager Instance
    {
        get
        {
            if (_instance == null)
                LoadInstance();
            if (_instance == null)
                Debug.LogWarning("Instance for " + ResourcePath + " is null");
            return _instance;
        }
    }

    private static void LoadInstance()
    {
        _instance = Resources.Load<PotteryModelsManager>(ResourcePath);
    }

    /// <summary>
    ///     Model Data is used to define "Insert/Cut" shape parameters.
    ///     Since Unity doesn't work with faces with more than 4 vertices, the model needs to be outlined.
    /// </summary>
    [System.Serializable]
    public class PotteryModelData {

        public Vector3[] RingVertices;
    }
}
