/*
 * Entering the executing sub-state advances gameplay through GameplayManager.Progress; the
 * waiting-for-input sub-state adds nothing to State.
 */
using UnityEngine;

public class GameplaySubStateExecuting : State
{
    public override void OnStateStart(State lastState)
    {
        base.OnStateStart(lastState);

        GameplayManager.Instance.Progress();
    }
}

public class GameplaySubStateWaitingForInput : State
{
}
