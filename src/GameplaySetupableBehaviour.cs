/*
 * Base for components set up per level index and cleared afterward.
 */
using UnityEngine;

public abstract class GameplaySetupableBehaviour : MonoBehaviour
{
    public abstract void SetupForLevelIndex(int levelIndex);
    public abstract void Clear();
    public abstract void SetSkipEmptyData(bool value);
}
