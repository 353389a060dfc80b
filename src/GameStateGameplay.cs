/*
 * Top-level gameplay state holding a sub-machine of executing and waiting-for-input sub-states.
 * Entering from setup or post-over resets that sub-machine, and entering from anything other than
 * pause starts a game in GameplayManager. The context-menu helpers reach states through
 * GameLogic.Instance.
 */
using UnityEngine;

public class GameStateGameplay : StateAsStateMachine
{
    public override void CustomInitialize()
    {
        base.CustomInitialize();
    }

	public override void OnStateStart (State lastState)
	{
        base.OnStateStart(lastState);

        //Reset if coming from non-paused state
        if (lastState is GameStateSetup || lastState is GameStatePostOver)
        {
            MySubStateMachine.ResetToInitialState();
        }

        // Coming back from pause resumes without restarting; any other previous state, including
        // null, calls GameStart.
        if (!(lastState is GameStatePaused))
        {
            GameplayManager.Instance.GameStart();
        }
	}

	public override void OnStateEnd (State nextState)
	{
		base.OnStateEnd(nextState);
	}

    [ContextMenu("GoToExecuting")]
    public void GoToExecuting()
    {
        GameStateGameplay state = GameLogic.Instance.GetState<GameStateGameplay>();
        state.MySubStateMachine.ChangeState<GameplaySubStateExecuting>();
    }

    [ContextMenu("GoToWaitingForInput")]
    public void GoToWaitingForInput()
    {
        GameStateGameplay state = GameLogic.Instance.GetState<GameStateGameplay>();
        state.MySubStateMachine.ChangeState<GameplaySubStateWaitingForInput>();
    }

    [ContextMenu("GoToLevelWon")]
    public void GoToLevelWon()
    {
        GameLogic.Instance.ChangeState<GameStateLevelWon>();
    }

    [ContextMenu("GoToGameOver")]
    public void GoToGameOver()
    {
        GameLogic.Instance.ChangeState<GameStateGameOver>();
    }
}
