/*
 * On start, runs base setup, then copies AllowedCarveTime into GameplayManager's allowed carve
 * time without taking a life.
 */
using UnityEngine;


public class CustomABTestingBehaviorCarveTimeBeforeTakingLife : CustomABTestingBehaviourBase
{
    public float AllowedCarveTime = 1;

    public override void SetupOnStart()
    {
        base.SetupOnStart();

        GameplayManager.Instance.AllowedCarveTimeWithoutTakingLife = AllowedCarveTime;
    }
}
