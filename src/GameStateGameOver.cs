/*
 * Entering game over flags the setup state to continue straight to gameplay. Leaving asks
 * GameplayManager to undo its game-over setup, and ResetAndGoToMenu switches to the menu.
 */
using UnityEngine;

public class GameStateGameOver : State
{
    //Should be called by UI
    public void ResetAndGoToMenu()
    {
        GameLogic.Instance.ChangeState<GameStateMenu>();
    }

    public override void OnStateStart (State lastState)
    {
        base.OnStateStart(lastState);

        GameStateSetup setupState = GameLogic.Instance.GetState<GameStateSetup>();
        setupState.AutoGoToGameplay = true;
    }

    public override void OnStateEnd(State nextState)
    {
        base.OnStateEnd(nextState);

        GameplayManager.Instance.GameOverToOtherStateUnsetup();
    }
}
