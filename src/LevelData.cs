/*
 * Editor-creatable asset that holds one level's target pottery model data.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LevelData", menuName = "Belvaren/LevelData")]
public class LevelData : ScriptableObject
{
    public PotteryModelData TargetModelData;
}
