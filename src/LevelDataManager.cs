/*
 * Serves per-level data from a Resources asset named LevelDataManager, which is loaded on the
 * first Instance access; any later access retries the load while the cached reference is still
 * null.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LevelDataManager", menuName = "Belvaren/LevelDataManager")]
public class LevelDataManager : ScriptableObject
{
    private static LevelDataManager _instance;

    public List<LevelData> LevelData = new List<LevelData>();

    public static LevelDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<LevelDataManager>("LevelDataManager");
            }
            return _instance;
        }
    }

    public LevelData GetLevelDataForIndex(int index)
    {
        // The list needs at least one level, because with an empty list the fallback index below
        // is -1.
        if (index >= 0 && index < LevelData.Count)
        {
            return LevelData[index];
        }
        return LevelData[LevelData.Count - 1];// out-of-range index falls back to the last level
    }
}
