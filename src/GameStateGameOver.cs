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

        GameStateSetup gss = GameLogic.Instance.GetState<GameStateSetup>() as GameStateSetup;
        gss.AutoGoToGameplay = true;
    }

    public override void OnStateEnd(State nextState)
    {
        base.OnStateEnd(nextState);

        GameplayManager.Instance.GameOverToOtherStateUnsetup();
    }
}
