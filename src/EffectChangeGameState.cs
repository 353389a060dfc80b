/*
 * Execute switches the state machine that owns GameState into that state.
 */
using UnityEngine;

public class EffectChangeGameState : MonoBehaviour
{
    public State GameState;

    public void Execute()
    {
        GameState.MyStateMachine.ChangeState(GameState);
    }
}
