/*
 * Entering the win state spawns PrefabToInstantiateOnWin under GameplayManager's transform, if one
 * is assigned.
 */
using UnityEngine;

public class GameStateLevelWon : State
{
    public GameObject PrefabToInstantiateOnWin;

    public override void OnStateStart(State lastState)
    {
        base.OnStateStart(lastState);

        if (PrefabToInstantiateOnWin)
        {
            GameObject.Instantiate(PrefabToInstantiateOnWin, GameplayManager.Instance.transform);
        }
    }

    public override void OnStateEnd(State nextState)
    {
        base.OnStateEnd(nextState);
    }
}
