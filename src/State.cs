/*
 * Base state for a StateMachine, which calls Initialize with itself and then the start, update and
 * end hooks as states change and update. The base start and end hooks show and hide
 * ObjectToActivate.
 */
using UnityEngine;

/// <summary>
/// Base class for State in StateMachine.
/// </summary>
public class State : MonoBehaviour {

    [Header("EditTime")]
    public GameObject ObjectToActivate;

    [Header("Runtime")]
    public StateMachine MyStateMachine;

    public void Initialize(StateMachine stateMachine)
    {
        MyStateMachine = stateMachine;
        CustomInitialize();
    }

    /// <summary>
    /// Runs after MyStateMachine is set, so overrides can use it.
    /// </summary>
    public virtual void CustomInitialize() { }

    /// <summary>
    /// Overrides must call the base method to keep the ObjectToActivate toggling.
    /// </summary>
    public virtual void OnStateStart(State lastState) {
        if(ObjectToActivate != null)
        {
            ObjectToActivate.SetActive(true);
        }
    }


    public virtual void OnStateUpdate(float t) { }

    public virtual void OnStateEnd(State nextState) {
        if (ObjectToActivate != null)
        {
            ObjectToActivate.SetActive(false);
        }
    }

	
}
