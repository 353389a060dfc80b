/*
 * A state that runs a nested StateMachine, stepping it only from the parent's updates.
 */
using UnityEngine;

public class StateAsStateMachine : State {

    [Header("EditTime")]
    public StateMachine MySubStateMachine;

    public override void CustomInitialize()
    {
        base.CustomInitialize();
        // Stops the sub machine's own Update so it is not stepped twice per frame.
        MySubStateMachine.UpdateMachineInMonoUpdate = false;
        MySubStateMachine.Initialize();
    }

    public override void OnStateUpdate(float t)
    {
        base.OnStateUpdate(t);

        MySubStateMachine.MachineUpdate(t);
    }

}
