using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// General implementation of MonoBehavioun StateMachine base on the example from: 
///     "Game Programming Patterns"
/// </summary>
public class StateMachine : MonoBehaviour {

    public State InitialState;
    [Header("Runtime")]
    public State LastState; ///< usefull for when StateMachine is Substate of another StateMachine
    public State CurrentState;

    [Header("EditTime")]
    public bool UpdateMachineInMonoUpdate = true;
    public bool ResetToInitialStateInInitialize = true;
    public List<State> States = new List<State>();

    public SafeEvent<State, State> OnStateChanged = new SafeEvent<State, State>();

    public void Initialize()
    {
        for (int i = 0; i < States.Count; i++)
        {
            States[i].Initialize(this);
        }

        if(ResetToInitialStateInInitialize)
            ResetToInitialState();
    }

    /// <summary>
    /// Triggers State Change to initial state.
    /// </summary>
    public void ResetToInitialState()
    {
        ChangeState(InitialState);
    }

    /// <summary>
    /// Finds State of given type and calls ChangeState(State s) function.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public void ChangeState<T>() where T : State
    {
        foreach (var state in States)
        {
            if (state.GetType() == typeof(T))
            {
                ChangeState(state);
                return;
            }
        }

        Debug.LogError("No State of type " + typeof(T).ToString());
    }

    /// <summary>
    /// Changes state and triggers all other State callbacks.
    /// </summary>
    /// <param name="newState"></param>
    public void ChangeState(State newState)
    {
        if (CurrentState == newState)
        {
            if(newState!=null)
                Debug.LogWarning("Discarded attempt to change to the same state: " + newState.GetType().ToString());
            return;
        }

        if (CurrentState != null)
            CurrentState.OnStateEnd(newState);


        LastState = CurrentState;
        CurrentState = newState;
        CurrentState.OnStateStart(LastState);

        OnStateChanged.Invoke(LastState, CurrentState);
    }

    /// <summary>
    /// Returns State from States list of given type.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T GetState<T>() where T : State
    {
        foreach (var state in States)
        {
            if (state.GetType() == typeof(T))
            {
                return (T)state;
            }
        }
        return null;
    }

    private void Update()
    {
        if (UpdateMachineInMonoUpdate)
        {
            MachineUpdate(Time.deltaTime);
        }
    }


    /// <summary>
    /// Updates the CurrentState.
    /// </summary>
    /// <param name="t">Should be Time.deltaTime, or if used as SubState: Time.deltaTime * otherState.UpdateFraction.</param>
    public void MachineUpdate(float t)
    {
        if (CurrentState != null)
        {
            CurrentState.OnStateUpdate(t);
        }
    }
}
